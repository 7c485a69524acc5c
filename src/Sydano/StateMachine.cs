/*
 * Holds one current enum value per closed type T in a static field, so all code using the same
 * StateMachine<Foo> shares it. IsState and SetState throw at run time for a non-enum T. SetInit
 * stores the value without that check.
 */
using System;

namespace Sydano
{
    public class StateMachine<T> where T : struct, IConvertible, IComparable
    {
        private static T curState;

		public static bool IsState(T pState)
		{
			if (!typeof(T).IsEnum) {
				throw new ArgumentException("T must be an enumerated type");
			}
			return curState.Equals(pState);
		}
        public static T SetState(T pState)
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }
            curState = pState;
			return curState;
        }

		public static void SetInit(T pState)
		{
			curState = pState;
		}
    }
}
