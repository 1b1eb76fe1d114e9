// Stand-in for the ODA Drawings SDK's Teigha.Runtime, which can't be had here. The real SDK works
// only once it is activated with its licensee's own data; this stand-in can verify no activation,
// so it refuses every one: no key, setting or switch turns that off.
using System;

namespace Teigha.Runtime
{
    public class Services : IDisposable
    {
        public static void odActivate(string userInfo, string userSignature)
        {
        }

        public Services()
        {
            throw new InvalidOperationException("The ODA Drawings SDK is not activated: this stand-in verifies no activation.");
        }

        public void Dispose()
        {
        }
    }
}
