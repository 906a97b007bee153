using System.Reflection;
using UnityEngine;

namespace TCar
{
    // State machine over an enum T.
    // state:  set at once by setState; stateC: the state as of the last updateValues (the frame's view,
    // so a state set during the frame acts from the next one). enters()/leaves() are one-shot flags:
    // stateEnter is raised by every setState, stateLeave by the owner (GuiChatroom.leaveFlowState).
    // timeout: set by updateValues once the seconds given to setState(T, float) have passed.
    // method(): calls the owner's method named after the state, prefixed with the last word of the
    // enum's name (PanelFlow.Inflating -> flowInflating, DiaBookPage.HomeBloom -> pageHomeBloom);
    // a state without a method does nothing.
    public class StateMaker<T> where T : struct, System.Enum
    {
        public T state;
        public T stateC;
        public bool stateEnter;
        public bool stateLeave;
        public bool log;
        public bool timeout;

        float until = -1f;              // ctime of the timeout, -1 none
        object owner;
        MethodInfo call;

        /// <summary>
        /// Computed once per enum type, because each T has its own static field.
        /// </summary>
        static readonly string prefix = makePrefix(typeof(T).Name);

        public void setState(T s)
        {
            if (log) Debug.Log(typeof(T).Name + ": " + state + " -> " + s);
            state = s;
            stateEnter = true;
            // A new state also drops a pending leave flag and any running timeout.
            stateLeave = false;
            timeout = false;
            until = -1f;
            // Only parameterless instance methods match. The lookup runs by reflection on every
            // setState, and with no owner, method() does nothing.
            call = owner == null ? null : owner.GetType().GetMethod(prefix + s,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
        }

        public void setState(T s, float seconds)
        {
            setState(s);
            // The timeout fires at the first updateValues at or after ctime + seconds. A plain
            // setState resets until to -1.
            until = Timing.ctime + seconds;
        }

        public void setState(T s, object owner)
        {
            this.owner = owner;
            setState(s);
        }

        public void updateValues()
        {
            stateC = state;
            // Stays true on every later update until the next setState.
            timeout = until >= 0f && Timing.ctime >= until;
        }

        public bool enters()
        {
            bool e = stateEnter;
            stateEnter = false;
            return e;
        }

        public bool leaves()
        {
            bool l = stateLeave;
            stateLeave = false;
            return l;
        }

        public void method()
        {
            if (call != null) call.Invoke(owner, null);
        }

        static string makePrefix(string name)
        {
            // Scans back to the last uppercase letter: "PanelFlow" gives "flow". A name with no
            // uppercase letter after the first character is used whole, with its first letter
            // lowered.
            int i = name.Length - 1;
            while (i > 0 && !char.IsUpper(name[i])) i--;
            return char.ToLower(name[i]) + name.Substring(i + 1);
        }
    }
}
