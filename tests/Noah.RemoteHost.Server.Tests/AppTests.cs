/*
 * Checks app registration through the gateway: the type check on registering, and the permissions
 * and required fields the cloud gives for a device's registered modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Xunit;
using Model = Privevex.Noah.Public.Model;

namespace Noah.RemoteHost.Server.Tests
{
    public class AppTests : GatewayTests
    {
        public AppTests(CloudFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Each name is tagged with the module id so that a test can tell whose lists came back.
        /// </summary>
        static Model.AppRegInfo App(int moduleId, string mobileAppType = "MobileCART")
        {
            return new Model.AppRegInfo
            {
                ModuleId = moduleId, MobileAppType = mobileAppType,
                Permissions = new List<string> { "read" + moduleId, "write" + moduleId },
                RequiredFields = new List<string> { "name" + moduleId, "birth" + moduleId },
            };
        }

        [Theory]
        [InlineData("MobileCART", null)]
        [InlineData("1", null)]
        [InlineData("MobileCard", typeof(FormatException))]
        [InlineData(null, typeof(ArgumentNullException))]
        public void MobileAppTypeIsChecked(string mobileAppType, Type error)
        {
            // Record.Exception gives null when nothing throws, so the null cases expect a clean
            // registration. A different letter case counts as an invalid type.
            Assert.Equal(error, Record.Exception(() => Gateway.RegisterApp(Ctx, App(1, mobileAppType)))?.GetType());
        }

        [Fact]
        public void RegistersAndUnregistersAnApp()
        {
            // The context's device id is new for each test, so only this test's registrations are
            // found.
            Gateway.RegisterApp(Ctx, App(1));
            Assert.Equal(2, Gateway.GetMobileModuleAppPermissions(Ctx, 1).Count);

            Gateway.UnregisterApp(Ctx, 1);
            // Once the registration is gone, the stub finds no module and raises a fault.
            Assert.ThrowsAny<FaultException>(() => Gateway.GetMobileModuleAppPermissions(Ctx, 1));
        }

        [Fact]
        public void GivesTheRegisteredModulesPermissionsAndRequiredFields()
        {
            Gateway.RegisterApp(Ctx, App(1));
            Gateway.RegisterApp(Ctx, App(2));

            Assert.Equal(new[] { "read2", "write2" }, Gateway.GetMobileModuleAppPermissions(Ctx, 2).Select(p => p.Name));
            Assert.Equal(new[] { "name2", "birth2" }, Gateway.GetMobileModuleRequiredFields(Ctx, 2).Select(p => p.Name));
        }
    }
}
