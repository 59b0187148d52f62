/*
 * A static constructor caches strings for the integers 0 to 99999 and for the hundredths 0 to
 * 14.99. Lookups return a cached string when the value is in range and format other values on
 * demand.
 */
using UnityEngine;

public static class NumbersContainer
{
   private static readonly string[] Numbers;
   private static readonly string[] Floats;
   private static readonly int floatNum;

   static NumbersContainer()
   {
      floatNum = 1500;
      var num = 100000;
      Numbers = new string[num];
      for (var i = 0; i < num; i++)
      {
         Numbers[i] = i.ToString();
      }

      Floats = new string[floatNum];
      for (var i = 0; i < floatNum; i++)
      {
         Floats[i] = (i / 100.0f).ToString("#0.##");
      }
   }

   public static string GetNumberAsString(int value)
   {
      if (value >= Numbers.Length || value < 0) return value.ToString();

      return Numbers[value];
   }

   public static string GetFloatAsString(float value)
   {
      // 3.456 rounds to 3.46 and maps to index 346, which returns "3.46".
      var roundedValue = Mathf.Round(value * 100.0f) / 100.0f;
      if (roundedValue >= 0 && roundedValue * 100 < floatNum)
      {
         return Floats[Mathf.FloorToInt(roundedValue * 100)];
      }
      return value.ToString("#0.##");
   }

   public static string GetTruncateFloatAsString(float floatToTruncate)
   {
      // Truncates toward zero, so -2.7 becomes -2, which falls outside the cache and is formatted
      // directly.
      return GetNumberAsString((int)System.Math.Truncate(floatToTruncate));
   }
}
