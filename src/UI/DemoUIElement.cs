/*
 * An empty component: Awake does nothing, so attaching it changes no behaviour.
 */
using Language;
using TMPro;
using UnityEngine;

namespace UI
{
    public class DemoUIElement : MonoBehaviour
    {
        private void Awake()
        {
        }
    }
}
