/*
 * Checks the DataAnnotations rules on the API request types. Each test builds a valid request,
 * breaks one property and compares the names of the members that fail. Errors runs the validator
 * over every property and flattens the failures to member names, so each assertion fixes both
 * which members fail and in what order. GoodRegister and GoodReview return a fresh valid request
 * on each call, so every case starts from an untouched object. The last test checks that the bonus
 * list for a version is a new list on each call, and that a new rewards request carries a default
 * API version and validates as it is.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ElmeVik.ApiService;
using Xunit;

namespace VELNENIX.Tests
{
    // The DataAnnotations rules of the API's requests, as the server stand-in checks them.
    public class ApiRuleTests
    {
        /// <summary>
        /// Returns the member names of every failed rule, in the order the validator reports them;
        /// a result naming several members adds each one, and a result naming none adds nothing.
        /// </summary>
        static List<string> Errors(object request)
        {
            var results = new List<ValidationResult>();
            // Passing true checks every validation attribute on the properties, not only Required
            // ones; the boolean result is ignored because the filled list is what the tests
            // compare.
            Validator.TryValidateObject(request, new ValidationContext(request), results, true);
            return results.SelectMany(r => r.MemberNames).ToList();
        }

        /// <summary>
        /// Builds a new instance on each call, so a case that changes one property cannot leak into
        /// the next case.
        /// </summary>
        static RegisterRequest GoodRegister() => new RegisterRequest
        {
            Email = "ann@example.com", FullName = "Ann Lee", Password = "secret", ReasonForUsingUs = 1,
            DeviceId = "dev-1", MobileOS = MobileOS.Android
        };

        [Fact]
        public void RegisterRequestRules()
        {
            Assert.Empty(Errors(GoodRegister()));
            // Each case breaks exactly one property and expects exactly that member back, which
            // also shows that the other properties of the valid request still pass.
            var r = GoodRegister(); r.Email = "not-an-email";
            Assert.Equal(new[] { "Email" }, Errors(r));
            // Contains rather than Equal: this only fixes that this address fails, not how many
            // rules report on Email.
            r = GoodRegister(); r.Email = "a@b";
            Assert.Contains("Email", Errors(r));
            // A three-letter name is refused, while the "Ann Lee" of the valid request passes.
            r = GoodRegister(); r.FullName = "Ann";
            Assert.Equal(new[] { "FullName" }, Errors(r));
            // A 65-character password must fail, and only on Password.
            r = GoodRegister(); r.Password = new string('x', 65);
            Assert.Equal(new[] { "Password" }, Errors(r));
            // An empty DeviceId fails just as null does below, so an empty string does not count
            // as a value.
            r = GoodRegister(); r.DeviceId = "";
            Assert.Equal(new[] { "DeviceId" }, Errors(r));
            // With two members failing, the expected order, Email then DeviceId, is the order in
            // which the validator reports them.
            r = GoodRegister(); r.DeviceId = null; r.Email = null;
            Assert.Equal(new[] { "Email", "DeviceId" }, Errors(r));
        }

        static ReviewRequest GoodReview() => new ReviewRequest
        {
            JourneyId = 7, DisplayName = "Ann L", RateBookingProcess = 5, RateCustomerServicesStaff = 4,
            RateService = 3, RateValue = 1, Title = "Great trip", Description = "All fine"
        };

        [Fact]
        public void ReviewRequestRules()
        {
            Assert.Empty(Errors(GoodReview()));
            // Ratings 0 and 6 fail, while the 1 and 5 in the valid review pass, so each rating is
            // held to the range 1 through 5.
            var r = GoodReview(); r.RateValue = 0;
            Assert.Equal(new[] { "RateValue" }, Errors(r));
            r = GoodReview(); r.RateService = 6;
            Assert.Equal(new[] { "RateService" }, Errors(r));
            // A four-letter title is refused, while the ten characters of "Great trip" pass.
            r = GoodReview(); r.Title = "Good";
            Assert.Equal(new[] { "Title" }, Errors(r));
            r = GoodReview(); r.DisplayName = "";
            Assert.Equal(new[] { "DisplayName" }, Errors(r));
            // Both description fields may be null, so no rule requires a value in them.
            r = GoodReview(); r.ProblemDescription = null; r.Description = null;
            Assert.Empty(Errors(r));
        }

        [Fact]
        public void UpdateAccountRequestRules()
        {
            // A default update request is valid, so with nothing filled in no rule fires.
            Assert.Empty(Errors(new UpdateAccountRequest()));
            Assert.Empty(Errors(new UpdateAccountRequest { UpdateEmail = true, Email = "new@example.com", UpdateFullName = true, FullName = "Ann Lee" }));
            Assert.Equal(new[] { "Email" }, Errors(new UpdateAccountRequest { UpdateEmail = true, Email = "no-at-sign" }));
            // UpdateFullName is left false here and the short name still fails, so the attribute
            // rules check the value whether or not its update flag is set.
            Assert.Equal(new[] { "FullName" }, Errors(new UpdateAccountRequest { FullName = "Al" }));
            Assert.Equal(new[] { "NewPassword" }, Errors(new UpdateAccountRequest { UpdatePassword = true, NewPassword = "abc" }));
        }

        [Fact]
        public void UploadDocumentsRequestRules()
        {
            // An empty Documents list passes while a missing one fails, so the rule asks for a
            // list to be present, not for entries in it.
            Assert.Empty(Errors(new UploadDocumentsRequest { JourneyId = 1, Documents = new List<UploadDocument>() }));
            Assert.Equal(new[] { "Documents" }, Errors(new UploadDocumentsRequest { JourneyId = 1 }));
            Assert.Empty(Errors(new UploadDocument { DocumentName = "Passport", Image = "AAAA", ImageFormat = FileFormatType.JPEG }));
            // With DocumentName empty and Image unset, both fail, in that order; a valid
            // ImageFormat alone does not make a document valid.
            Assert.Equal(new[] { "DocumentName", "Image" }, Errors(new UploadDocument { DocumentName = "", ImageFormat = FileFormatType.JPEG }));
        }

        [Fact]
        public void BonusTypesAndApiVersion()
        {
            // These five bonus types, in this exact order, are what every version string gets,
            // including an unrelated type name and null.
            var expected = new[] { BonusType.FacebookShare, BonusType.FacebookLike, BonusType.TwitterShare, BonusType.TwitterFollow, BonusType.ReviewShare };
            Assert.Equal(expected, Bonus.GetValidTypesForVersion("1.0"));
            Assert.Equal(expected, Bonus.GetValidTypesForVersion("ElmeVik.ApiService.GetRewardsRequest"));
            Assert.Equal(expected, Bonus.GetValidTypesForVersion(null));
            // Clearing a returned list must not change the next result, so each call hands out a
            // new list rather than a shared one.
            var first = Bonus.GetValidTypesForVersion("1.0");
            first.Clear();
            Assert.Equal(5, Bonus.GetValidTypesForVersion("1.0").Count);

            // A request made with the parameterless constructor has ApiVersion "1.0" and passes
            // validation unchanged.
            var request = new GetRewardsRequest();
            Assert.Equal("1.0", request.ApiVersion);
            Assert.Empty(Errors(request));
        }
    }
}
