/*
 * Checks that turning the soft keyboard on raises EnabledChanged with the manager as sender,
 * shrinks the visible desktop, and makes the first input method current.
 */
using System;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.MGISSDK.Utilities.Tests
{
    public class SIPManagerTests
    {
        [Fact]
        public void ShowingTheKeyboardIsReportedByTheManagerAndShrinksTheDesktop()
        {
            var sip = new SIPManager();
            object sender = null;
            sip.EnabledChanged += (s, e) => sender = s;
            // The full height is captured before the keyboard is enabled.
            int fullHeight = sip.VisibleDesktop.Height;

            sip.Enabled = true;

            Assert.Same(sip, sender);
            Assert.True(sip.Enabled);
            Assert.True(sip.VisibleDesktop.Height < fullHeight);
            Assert.Equal(sip.InputMethods[0], sip.CurrentInputMethod);
        }
    }
}
