/*
 * Switches one map object's visibility, either through its renderers and outlines or through its
 * whole GameObject. The choice between the two is fixed at construction. A counter of how many
 * culling groups currently show the object keeps it visible until the last one hides it. Each
 * SetActive(true) raises the count and enables the object. Each SetActive(false) lowers it and
 * hides the object only when it reaches zero. In Renderers mode the renderer and outline arrays
 * are captured once in the constructor, so components added later are not toggled.
 */
using System;
using cakeslice;
using UnityEngine;

namespace MapEssentials.TileCulling
{
    public class CullingObject
    {
        public readonly GameObject GameObject;
        public readonly Renderer[] Renderers;
        public readonly Outline[] Outlines;

        private readonly DisableMode _disableMode;
        private readonly Outline _outline;
        private readonly bool _hasOutline;
        private ushort _visibleGroupsCount;

        public CullingObject(GameObject gameObject, DisableMode disableMode)
        {
            GameObject = gameObject;
            _disableMode = disableMode;
            // In GameObject mode Renderers and Outlines stay null; SetState never reads them in
            // that mode.
            if (_disableMode == DisableMode.Renderers)
            {
                Renderers = gameObject.GetComponentsInChildren<Renderer>();
                Outlines = gameObject.GetComponentsInChildren<Outline>();
            }
           
        }

        public enum DisableMode
        {
            Renderers = 0,
            GameObject = 1
        }

        public void SetActive(bool active)
        {
            if (active)
            {
                _visibleGroupsCount++;
                SetState(true);
            }
            else
            {
                // The counter is a ushort, so a false call at zero wraps it to 65535; true and
                // false calls are expected to pair up.
                _visibleGroupsCount--;
                if (_visibleGroupsCount == 0)
                {
                    SetState(false);
                }
            }
        }

        private void SetState(bool state)
        {
            switch (_disableMode)
            {
                case DisableMode.Renderers:
                    foreach (var renderer in Renderers)
                    {
                        // Unity's null check skips renderers destroyed since construction.
                        if (renderer != null)
                        {
                            renderer.enabled = state;
                        }
                    }


                    foreach (Outline outline in Outlines)
                    {
                        if (outline == null) continue;
                        if (!state)
                        {
                            outline.enabled = false;
                        }
                        else
                        {
                            // Re-enabling restores each outline's own Enable flag, so outlines
                            // meant to be off stay off.
                            outline.enabled = outline.Enable;
                        }
                    }
                    
                    break;
                case DisableMode.GameObject:
                    GameObject.SetActive(state);
                    break;
                default:
                    // Reached only for a DisableMode value outside the two defined members.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
