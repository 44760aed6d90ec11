// Stand-in for the maker's SDK, Acme.Utils (crash reporting): a plain stand-in, nothing is reported.
using UnityEngine;

namespace Acme.Utils
{
    public class CrashHandler : MonoBehaviour
    {
    }
}
