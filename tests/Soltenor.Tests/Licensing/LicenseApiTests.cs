/*
 * Runs the licence API and its session and deferral services from the licensing container against
 * a server that refuses every request and counts what it receives. Activation and revalidation are
 * expected to fail as network errors without storing the key. Validation should throw
 * DllNotFoundException without sending anything. The seat gate should throw the same and hold no
 * seat, and a floating seat should be reported unavailable. A reflection test calls the private
 * static message method for each ValidationLicenseStatus value.
 */
using System;
using System.Reflection;
using Soltenor.API.Licenses;
using Soltenor.Core.Licensing;
using Soltenor.API.Licenses.Results;
using Soltenor.API.Resources;
using Soltenor.Licenses;
using Soltenor.Licenses.Services;
using Soltenor.Server.Contracts.Contracts.Results;
using Soltenor.Utilities.Storages;
using Xunit;

namespace Soltenor.Tests.Licensing
{
    // Urls.Root is one static setting: tests that point it at a stand-in share this collection.
    [Collection("ServerUrl")]
    public class LicenseApiTests : IClassFixture<LicensingComposition>
    {
        private readonly LicensingComposition _composition;
        private readonly ILicenseApi _api;
        private readonly IKeyStorage _keyStorage;

        public LicenseApiTests(LicensingComposition composition)
        {
            _composition = composition;
            _api = composition.Container.GetExportedValue<ILicenseApi>();
            _keyStorage = composition.Container.GetExportedValue<IKeyStorage>();
        }

        /// <summary>
        /// A fresh random key per test, so a key left in key storage by another test cannot match
        /// the one asserted against.
        /// </summary>
        private static string NewKey() => "TEST-" + Guid.NewGuid().ToString("N");

        [Fact]
        public void ActivationIsRefusedAndTheKeyIsNotKept()
        {
            // The server comes from the class fixture and is shared by every test here, so request
            // counts are compared as a difference from a reading taken first.
            var before = _composition.Server.Requests;
            var key = NewKey();

            var result = _api.ActivateKey(key);

            Assert.False(result.IsSuccess);
            Assert.Equal(LicensesStatus.NoNetworkConnection, result.Message);
            // Four servers, two rounds, each refused.
            Assert.Equal(8, _composition.Server.Requests - before);
            Assert.NotEqual(key, _keyStorage.GetKey());
        }

        [Fact]
        public void RevalidationIsNotValid()
        {
            var before = _composition.Server.Requests;
            var key = NewKey();

            var result = _api.RevalidateKey(key);

            Assert.Equal(RevalidateOutcome.NetworkError, result.Outcome);
            Assert.False(result.KeyChanged);
            Assert.True(_composition.Server.Requests > before);
            Assert.NotEqual(key, _keyStorage.GetKey());
        }

        [Fact]
        public void ValidationStopsAtTheMissingProtector()
        {
            var before = _composition.Server.Requests;

            Assert.Throws<DllNotFoundException>(() => _api.ValidateKey(NewKey()));
            // An unchanged count shows the exception is raised before any request is sent.
            Assert.Equal(before, _composition.Server.Requests);
        }

        [Fact]
        public void FloatingSeatIsNotAcquired()
        {
            var result = _api.AcquireFloatingSlotEx(NewKey());

            Assert.False(result.IsSlotAvailable);
            Assert.True(result.NetworkNotAvailable);
        }

        [Fact]
        public void SeatGateLetsNoCheckStartWithoutTheProtector()
        {
            var session = _composition.Container.GetExportedValue<ILicenseSessionService>();

            Assert.Throws<DllNotFoundException>(() => session.TryEnsureSlot(new[] { "a.xlf" }, out _));
            Assert.False(session.IsSlotHeld);
        }

        [Fact]
        public void DeferralRecordReadsBackUntilReset()
        {
            var deferral = _composition.Container.GetExportedValue<IDefferedLicenseValidationService>();

            deferral.SetDefferedLicense();
            Assert.Equal(DefferedValidationStatus.Valid, deferral.GetStatus());
            deferral.ResetDefferedLicense();
            Assert.Equal(DefferedValidationStatus.None, deferral.GetStatus());
        }

        [Fact]
        public void EveryStatusHasAMessage()
        {
            // GetLicenseValidationMessage is non-public and static, so it is found by reflection
            // and invoked with a null target; its second argument is passed as null.
            var message = _api.GetType().GetMethod("GetLicenseValidationMessage", BindingFlags.NonPublic | BindingFlags.Static);
            // Enum.GetValues yields every declared value of the enum, so any value without a
            // message makes the test fail.
            foreach (ValidationLicenseStatus status in Enum.GetValues(typeof(ValidationLicenseStatus)))
            {
                Assert.False(string.IsNullOrEmpty((string)message.Invoke(null, new object[] { status, null })));
            }
        }
    }
}
