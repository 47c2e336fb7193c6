// The in-memory data of the ElmeVik web server stand-in, loaded from a JSON data file
// (PascalCase names, enums as numbers, as the app's Newtonsoft.Json writes them).
// Request handlers lock the Store object while they read or change it; so should a test.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using ElmeVik.ApiService;

namespace ElmeVikApi
{
    public class Store
    {
        public List<ReasonForUsingUs> Reasons { get; set; } = new();
        public AppData AppData { get; set; } = new();
        /// <summary>Points earned by each bonus type.</summary>
        public List<Bonus> BonusPoints { get; set; } = new();
        /// <summary>The money value of one point, in Currency.</summary>
        public decimal PointValue { get; set; }
        public CurrencyFormat Currency { get; set; } = new();
        /// <summary>An account's affiliate URL is this followed by the account id.</summary>
        public string AffiliateBaseUrl { get; set; }
        public List<Account> Accounts { get; set; } = new();

        /// <summary>Live tokens and their accounts; LogOut removes a token.</summary>
        [JsonIgnore]
        public Dictionary<string, Account> Tokens { get; } = new();

        public static readonly JsonSerializerOptions Json = new()
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static Store Load(string file)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), Json);
            foreach (var a in store.Accounts)
            {
                a.AppliedBonuses ??= new();
                a.CurrentJourneys ??= new();
                a.PastJourneys ??= new();
                a.Tracking ??= new();
                a.Reviews ??= new();
                a.Uploads ??= new();
                foreach (var j in a.CurrentJourneys)
                {
                    j.Actions ??= new List<JourneyAction>();
                    j.CompletedActions ??= new List<JourneyAction>();
                    j.ContactNumbers ??= new List<ContactNumber>();
                }
            }
            return store;
        }

        public Account FindByEmail(string email) =>
            Accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
    }

    public class Account
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string Password { get; set; }
        public int ReasonForUsingUs { get; set; }
        public bool SubscribeToNewsletter { get; set; }
        public string DeviceId { get; set; }
        public MobileOS MobileOS { get; set; }
        public List<BonusType> AppliedBonuses { get; set; } = new();
        public List<JourneyDetail> CurrentJourneys { get; set; } = new();
        public List<JourneySummary> PastJourneys { get; set; } = new();
        /// <summary>Tracking items by journey id, in display order.</summary>
        public Dictionary<int, List<TrackingItem>> Tracking { get; set; } = new();
        /// <summary>Reviews received.</summary>
        public List<ReviewRequest> Reviews { get; set; } = new();
        /// <summary>Document uploads received.</summary>
        public List<UploadDocumentsRequest> Uploads { get; set; } = new();

        /// <summary>The account's journey (current or past) with this id, or null.</summary>
        public JourneySummary FindJourney(int journeyId) =>
            (JourneySummary)CurrentJourneys.FirstOrDefault(j => j.JourneyId == journeyId)
            ?? PastJourneys.FirstOrDefault(j => j.JourneyId == journeyId);
    }
}
