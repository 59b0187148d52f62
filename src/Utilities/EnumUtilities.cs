/*
 * Small enum helpers. Two of them pick a random member of any enum, using either a
 * Unity.Mathematics random state or UnityEngine's global generator. The others convert a sign name
 * into a ConditionsType.MathSign and convert an OrderState into a Behavior Designer TaskStatus.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using EventsSystem.Conditions;
using Gameplay.Units.Orders;
using Unity.Mathematics;
using Random = UnityEngine.Random;
using ConditionsType = EventsSystem.Conditions.ConditionsType;

namespace Utilities
{
   public static class EnumUtilities
   {
      /// <summary>
      /// The generator is passed by ref because Unity.Mathematics.Random is a struct, and advancing
      /// a copy would leave the caller's state unchanged, so the same value would come back on the
      /// next call.
      /// </summary>
      public static T RandomEnum<T>(ref Unity.Mathematics.Random random) where T : Enum
      {
         Array v = Enum.GetValues(typeof(T));
         // NextInt(n) returns a value in 0..n-1, which is always a valid index into the values
         // array.
         return (T) v.GetValue(random.NextInt(v.Length));
      }
      
      public static T RandomEnum<T>() where T : Enum
      {
         Array v = Enum.GetValues(typeof(T));
         // The integer overload of Random.Range excludes its max, so the index stays within
         // 0..Length-1.
         return (T) v.GetValue(Random.Range(0, v.Length));
      }

      /// <summary>
      /// Matching is case-sensitive, and any unknown or null string falls back to Equal instead of
      /// failing.
      /// </summary>
      public static ConditionsType.MathSign ToMathSign(this string value)
      {
         return value switch
         {
            "Equal" => ConditionsType.MathSign.Equal,
            "Higher" => ConditionsType.MathSign.Higher,
            "Lower" => ConditionsType.MathSign.Lower,
            "HigherOrEqual" => ConditionsType.MathSign.HigherOrEqual,
            "LowerOrEqual" => ConditionsType.MathSign.LowerOrEqual,
            _ => ConditionsType.MathSign.Equal
         };
      }

      /// <summary>
      /// Any state other than the three listed here throws ArgumentOutOfRangeException.
      /// </summary>
      public static TaskStatus AsTaskStatus(this OrderState orderState)
      {
         return orderState switch
         {
            OrderState.Completed => TaskStatus.Success,
            OrderState.Failed => TaskStatus.Failure,
            OrderState.Running => TaskStatus.Running,
            _ => throw new ArgumentOutOfRangeException(nameof(orderState), orderState, null)
         };
      }
   }
}
