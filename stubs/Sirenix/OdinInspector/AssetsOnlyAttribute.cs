// Stand-in for Odin Inspector's AssetsOnlyAttribute: an editor hint restricting a field to project assets; it holds nothing.
using System;

namespace Sirenix.OdinInspector
{
    public class AssetsOnlyAttribute : Attribute
    {
    }
}
