// Stand-in for Unity.Mathematics.Random: a small xorshift32 generator value type.
using System;

namespace Unity.Mathematics
{
    /// <summary>
    /// Unlike Unity's, when its safety checks are enabled, this stub never rejects a zero seed or a
    /// reversed range.
    /// </summary>
    [Serializable]
    public struct Random
    {
        public uint state;

        public Random(uint seed)
        {
            state = seed;
            NextState();
        }

        public static Random CreateFromIndex(uint index) => new Random(WangHash(index + 62u));

        private static uint WangHash(uint n)
        {
            n = (n ^ 61u) ^ (n >> 16);
            n *= 9u;
            n ^= n >> 4;
            n *= 0x27d4eb2du;
            n ^= n >> 15;
            return n;
        }

        public void InitState(uint seed = 0x6E624EB7u)
        {
            state = seed;
            NextState();
        }

        private uint NextState()
        {
            uint t = state;
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return t;
        }

        public int NextInt(int max) => (int)((NextState() * (ulong)max) >> 32);

        public int NextInt(int min, int max)
        {
            uint range = (uint)(max - min);
            return (int)((NextState() * (ulong)range) >> 32) + min;
        }

        public float NextFloat() => BitConverter.Int32BitsToSingle(0x3f800000 | (int)(NextState() >> 9)) - 1f;

        public float NextFloat(float min, float max) => NextFloat() * (max - min) + min;

        public float2 NextFloat2Direction()
        {
            float angle = NextFloat() * (float)Math.PI * 2f;
            return new float2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public float3 NextFloat3Direction()
        {
            float z = NextFloat() * 2f - 1f;
            float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
            float angle = NextFloat() * (float)Math.PI * 2f;
            return new float3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, z);
        }
    }
}
