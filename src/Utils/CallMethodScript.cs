/*
 * Stores two selection indices, a flag and parameter values as plain fields, with no behaviour of
 * its own.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class CallMethodScript : MonoBehaviour
    {
        public int SelectedComponentIndex;
        public int SelectedMethodIndex;
        public bool IsShowPrivate;
        public object[] ParamterValues;
    }
}
