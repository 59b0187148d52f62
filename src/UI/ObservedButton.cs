/*
 * A Button subclass that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ObservedButton : Button
    {
    }
} 
