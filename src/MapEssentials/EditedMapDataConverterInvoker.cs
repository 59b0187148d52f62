/*
 * Declares an empty MonoBehaviour component that has no behaviour of its own.
 */
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Biomes;
using UnityEditor;
using UnityEngine;

namespace MapEssentials
{
    public class EditedMapDataConverterInvoker : MonoBehaviour
    {
    }
}
