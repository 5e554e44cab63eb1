// Stand-in for Unity's UI package (not Unity's code): UnityEvent and UnityAction, listeners added at run time only.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    // Not [Serializable] here, so Instantiate gives a clone fresh events without the original's run-time listeners, as Unity does.
    public abstract class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (var c in m_Calls.ToArray()) c(arg0); }
    }
}
