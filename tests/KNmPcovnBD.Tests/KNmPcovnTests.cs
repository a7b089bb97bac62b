namespace KNmPcovnBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using Xunit;

    public class KNmPcovnTests
    {
        [Fact]
        public void CallBeforeSetAppserverRaisesComExceptionNamingNullReference()
        {
            var bridge = new KNmPcovn();
            object salida;
            var error = Assert.Throws<COMException>(() => bridge.Generic(DBNull.Value, out salida));
            Assert.Contains("System.NullReferenceException", error.Message);
        }
    }
}
