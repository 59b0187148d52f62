using System.Runtime.CompilerServices;
using RBush;

namespace MapOperator.Runtime.Utils.Collections
{
    /// <summary>
    /// Keeps one envelope per object so a reference to it can be handed out.
    /// </summary>
    internal static class EnvelopeCache
    {
        private static readonly ConditionalWeakTable<IBoundingBoxUser, Box> Boxes = new ConditionalWeakTable<IBoundingBoxUser, Box>();

        public static ref readonly Envelope Get(IBoundingBoxUser user)
        {
            var box = Boxes.GetValue(user, _ => new Box());
            var rect = user.AABB;
            box.Value = new Envelope(rect.xMin, rect.yMin, rect.xMax, rect.yMax);
            return ref box.Value;
        }

        private class Box
        {
            public Envelope Value;
        }
    }
}
