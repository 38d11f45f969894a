// Stand-in for the app's secure web API (MobileApp/ and MobileLoyaltyCustomer/): stores, members
// and cards, registration, points and transactions, clubs, emails, and the age-restricted area's
// records.
using System.Globalization;
using TemplateApp.Models;

namespace TemplateApp.Server
{
    /// <summary>
    /// The secure web API's routes.
    /// </summary>
    internal static class SecureApi
    {
        public static void Map(WebApplication app, ServerData data)
        {
            ServerHost.Post<int>(app, data, "/MobileApp/GetLocationsByAccountId", accountId =>
                accountId != data.Account.AccountId ? new List<StoreRecord>() : data.Stores);

            ServerHost.Post<int>(app, data, "/MobileApp/GetCompanyWebsiteUrl", accountId =>
                accountId != data.Account.AccountId ? "" : data.Account.WebsiteUrl ?? "");

            MapMembers(app, data);
            MapPointsAndClubs(app, data);
            AgeRestrictedRecords.Map(app, data);

            ServerHost.Post<Email>(app, data, "/MobileApp/InsertEncryptedEmail", email =>
            {
                data.Emails.Add(new EmailRecord
                {
                    DeviceId = email.DeviceId,
                    UserName = email.UserName,
                    UserPhone = email.UserPhone,
                    UserEmail = email.UserEmail,
                    EmailType = email.EmailType,
                    CompanyId = email.CompanyId,
                    SenderAddress = email.SenderAddress,
                    RecipientAddress = email.RecipientAddress,
                    BccAddress = email.BccAddress,
                    SubjectLine = email.SubjectLine,
                    BodyText = email.BodyText,
                    ReceivedDate = DateTime.Now
                });
                Console.WriteLine($"[server] email (type {email.EmailType}, account {email.CompanyId}, device {email.DeviceId})");
                Console.WriteLine($"  From: {email.SenderAddress}");
                Console.WriteLine($"  To: {email.RecipientAddress}" + (string.IsNullOrEmpty(email.BccAddress) ? "" : $"  Bcc: {email.BccAddress}"));
                Console.WriteLine($"  Subject: {email.SubjectLine}");
                Console.WriteLine($"  User: {email.UserName}, {email.UserPhone}, {email.UserEmail}");
                Console.WriteLine("  " + (email.BodyText ?? "").Replace("\n", "\n  "));
                return 1;
            });
        }

        static void MapMembers(WebApplication app, ServerData data)
        {
            ServerHost.Post<ValidateCardRequest>(app, data, "/MobileLoyaltyCustomer/SelectCardMemberUserZenvolorBunker", request =>
            {
                CardRecord card = FindSignInCard(data, request);
                return card == null ? null : MemberAnswer(data, card);
            });

            ServerHost.Post<string>(app, data, "/MobileLoyaltyCustomer/SelectProgramIdByCardNumber", number =>
            {
                number = Digits(number);
                CardRecord card = data.FindCard(number)
                    ?? data.Members.Where(m => Digits(m.PhoneNumber) == number)
                        .Select(m => data.Cards.FirstOrDefault(c => c.CustId == m.CustId))
                        .FirstOrDefault(c => c != null);
                return card == null ? -1 : card.ProgramId;
            });

            ServerHost.Post<string>(app, data, "/MobileLoyaltyCustomer/ValidateCustomerAlternateId", request =>
            {
                string[] parts = (request ?? "").Split('|');
                string phone = Digits(parts[0]);
                int programId = parts.Length > 1 && int.TryParse(parts[1], out int p) ? p : 0;
                int cards = data.Members
                    .Where(m => phone.Length > 0 && Digits(m.PhoneNumber) == phone)
                    .SelectMany(m => data.Cards.Where(c => c.CustId == m.CustId && (programId == 0 || c.ProgramId == programId)))
                    .Count();
                return new List<Dictionary<string, object>> { new Dictionary<string, object> { ["cardNums"] = cards.ToString(CultureInfo.InvariantCulture) } };
            });

            ServerHost.Post<ExternalSignup>(app, data, "/MobileLoyaltyCustomer/RegisterCardSignup", signup =>
            {
                CardRecord card = data.FindCard(Digits(signup.CardNumber));
                if (card == null)
                {
                    return SignupAnswer("Card number not found", "");
                }
                if (card.CustId != 0)
                {
                    return SignupAnswer("Card is already registered", card.CardNumber);
                }
                card.CustId = CreateMember(data, signup).CustId;
                if (signup.ProgramId > 0)
                {
                    card.ProgramId = signup.ProgramId;
                }
                Console.WriteLine($"[server] registered card {card.CardNumber} to {signup.FirstName} {signup.LastName}");
                return SignupAnswer("SUCCESS", card.CardNumber);
            });

            ServerHost.Post<ExternalSignup>(app, data, "/MobileLoyaltyCustomer/GenerateCardSignup", signup =>
            {
                var card = new CardRecord
                {
                    CardId = data.NextId(),
                    CardNumber = GenerateCardNumber(data),
                    ProgramId = signup.ProgramId > 0 ? signup.ProgramId : data.Programs.First().ProgramId,
                    CustId = CreateMember(data, signup).CustId
                };
                data.Cards.Add(card);
                Console.WriteLine($"[server] issued card {card.CardNumber} to {signup.FirstName} {signup.LastName}");
                return SignupAnswer("SUCCESS", card.CardNumber);
            });

            Func<CardMemberUser, object> updateMember = user =>
            {
                MemberRecord member = int.TryParse(user.CustID, out int custId) ? data.FindMember(custId) : null;
                if (member == null)
                {
                    return "CUSTOMER NOT FOUND";
                }
                member.Email = user.Email ?? member.Email;
                member.FirstName = user.FirstName ?? member.FirstName;
                member.LastName = user.LastName ?? member.LastName;
                member.Gender = user.Gender ?? member.Gender;
                member.Address1 = user.Address1 ?? member.Address1;
                member.City = user.City ?? member.City;
                member.State = user.State ?? member.State;
                member.Zip = user.Zip ?? member.Zip;
                member.PhoneNumber = user.PhoneNumber ?? member.PhoneNumber;
                member.Birthdate = string.IsNullOrEmpty(user.Birthdate) ? member.Birthdate : user.Birthdate;
                return "SUCCESS";
            };
            ServerHost.Post(app, data, "/MobileLoyaltyCustomer/UpdateCardMemberUserZenvolorBunker_v2", updateMember);
            ServerHost.Post(app, data, "/MobileLoyaltyCustomer/UpdateCardMemberUserEvvaNorBunker_v2", updateMember);

            ServerHost.Post<string>(app, data, "/MobileApp/GetRegistrationFieldByProgramId", programId =>
                data.RegistrationFields.Where(f => f.ProgramID.ToString(CultureInfo.InvariantCulture) == (programId ?? "").Trim()).ToList());

            ServerHost.Post<PostgreSQLMobileDeviceUser>(app, data, "/MobileApp/UpdateSignInPointsNewMobileApp", request =>
            {
                CardRecord card = data.FindCard(request.CardNumber);
                if (card == null)
                {
                    return 0;
                }
                if (request.ProgramID > 0 && data.Programs.Any(p => p.ProgramId == request.ProgramID))
                {
                    card.ProgramId = request.ProgramID;
                }
                return 1;
            });
        }

        static void MapPointsAndClubs(WebApplication app, ServerData data)
        {
            ServerHost.Post<int>(app, data, "/MobileLoyaltyCustomer/GetPointsByCardId", cardId => PointsByCardId(data, cardId));
            ServerHost.Post<int>(app, data, "/MobileLoyaltyCustomer/GetEvvaNorPointsByCardId", cardId => PointsByCardId(data, cardId));

            Func<string, object> transactions = request =>
            {
                string[] parts = (request ?? "").Split('|');
                if (parts.Length != 3 || !int.TryParse(parts[0], out int cardId)
                    || !DateTime.TryParseExact(parts[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime start)
                    || !DateTime.TryParseExact(parts[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime end))
                {
                    return ServerHost.BadRequest("expected cardId|yyyy-MM-dd|yyyy-MM-dd");
                }
                return data.Transactions
                    .Where(t => t.CardId == cardId && t.TransDate >= start && t.TransDate < end.AddDays(1))
                    .OrderByDescending(t => t.TransDate)
                    .Select(t => new Dictionary<string, object>
                    {
                        ["trans_date"] = MobileApi.FormatDate(t.TransDate),
                        ["name"] = t.StoreName ?? "",
                        ["trans_type_desc"] = t.TransTypeDesc ?? "",
                        ["sale_amount"] = t.SaleAmount.ToString("0.00", CultureInfo.InvariantCulture),
                        ["discount_amount"] = t.DiscountAmount.ToString("0.00", CultureInfo.InvariantCulture),
                        ["points"] = t.Points,
                        ["pos_sales_id"] = t.PosSalesId ?? "",
                        ["trans_desc"] = t.TransDesc ?? ""
                    }).ToList();
            };
            ServerHost.Post(app, data, "/MobileLoyaltyCustomer/SelectCardTransactionsZenvolorServer", transactions);
            ServerHost.Post(app, data, "/MobileLoyaltyCustomer/SelectCardTransactionsEvvaNorServer", transactions);

            ServerHost.Post<string>(app, data, "/MobileApp/GetClubsByCardNumber", cardNumber =>
                data.Clubs.Where(c => c.CardNumber == Digits(cardNumber)).Select(c => new Dictionary<string, object>
                {
                    ["promo_desc"] = c.PromoDesc ?? "",
                    ["number_items_needed"] = c.NumberItemsNeeded,
                    ["number_items_current"] = c.NumberItemsCurrent,
                    ["image_filename"] = c.ImageFileName ?? ""
                }).ToList());

            ServerHost.Post<string>(app, data, "/MobileApp/GetRedemptionsByCardNumber", cardNumber =>
                data.FindCard(Digits(cardNumber)) == null
                    ? new List<Dictionary<string, object>>()
                    : data.Redemptions.Select(r => new Dictionary<string, object>
                    {
                        ["points_needed"] = r.PointsNeeded,
                        ["promo_desc"] = r.PromoDesc ?? "",
                        ["item_num"] = r.ItemNum ?? "",
                        ["image_filename"] = r.ImageFileName ?? ""
                    }).ToList());

            ServerHost.Post<int>(app, data, "/MobileApp/GetSignupPointsByProgramId", programId =>
            {
                ProgramRecord program = data.Programs.FirstOrDefault(p => p.ProgramId == programId);
                return new { points = program?.SignupPoints ?? 0, trans_desc = program?.SignupPointsDescription ?? "" };
            });

            ServerHost.Post<TransAdd>(app, data, "/MobileApp/InsertTransAdd", request =>
            {
                CardRecord card = int.TryParse(request.card_id, out int cardId)
                    ? data.Cards.FirstOrDefault(c => c.CardId == cardId)
                    : data.FindCard(Digits(request.card_num));
                if (card == null || !int.TryParse(request.points, out int points))
                {
                    return 0;
                }
                int storeId = int.TryParse(request.store_id, out int s) ? s : 0;
                DateTime date = DateTime.TryParseExact(request.trans_date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d.Add(DateTime.Now.TimeOfDay) : DateTime.Now;
                data.TransactionTypes.TryGetValue(request.trans_type_id ?? "", out string typeDesc);
                card.Points += points;
                data.Transactions.Add(new TransactionRecord
                {
                    CardId = card.CardId,
                    TransDate = date,
                    StoreName = data.Stores.FirstOrDefault(st => st.LocationId == storeId)?.LocationName ?? "Mobile App",
                    TransTypeDesc = typeDesc ?? "Adjustment",
                    SaleAmount = decimal.TryParse(request.sale_amount, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal sale) ? sale : 0,
                    Points = points,
                    PosSalesId = "APP-" + data.NextId(),
                    TransDesc = request.trans_desc ?? ""
                });
                Console.WriteLine($"[server] {points} points added to card {card.CardNumber}: {request.trans_desc}");
                return 1;
            });
        }

        /// <summary>
        /// The card of a sign-in: by card number, or by the member's phone (alternate id); the
        /// card must be registered, match one of the prefixes when some are sent, and belong to a
        /// member with that last name.
        /// </summary>
        static CardRecord FindSignInCard(ServerData data, ValidateCardRequest request)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.LastName))
            {
                return null;
            }
            IEnumerable<CardRecord> candidates;
            if (!string.IsNullOrEmpty(request.CardNumber))
            {
                candidates = data.Cards.Where(c => c.CardNumber == Digits(request.CardNumber));
            }
            else if (!string.IsNullOrEmpty(request.AlternateId))
            {
                string phone = Digits(request.AlternateId);
                candidates = data.Members.Where(m => Digits(m.PhoneNumber) == phone)
                    .SelectMany(m => data.Cards.Where(c => c.CustId == m.CustId));
            }
            else
            {
                return null;
            }
            List<string> prefixes = (request.CardNumberPrefixes ?? new List<string>()).Select(Digits).Where(p => p.Length > 0).ToList();
            return candidates.FirstOrDefault(c =>
                c.CustId != 0
                && (prefixes.Count == 0 || prefixes.Any(p => c.CardNumber.StartsWith(p)))
                && string.Equals(data.FindMember(c.CustId)?.LastName?.Trim(), request.LastName.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        static object MemberAnswer(ServerData data, CardRecord card)
        {
            MemberRecord member = data.FindMember(card.CustId);
            return new
            {
                CardNumber = card.CardNumber,
                CardID = card.CardId.ToString(CultureInfo.InvariantCulture),
                CustID = member.CustId.ToString(CultureInfo.InvariantCulture),
                CurrentPoints = card.Points.ToString(CultureInfo.InvariantCulture),
                CarWashPromoLevel = card.CarWashPromoLevel.ToString(CultureInfo.InvariantCulture),
                FirstName = member.FirstName ?? "",
                LastName = member.LastName ?? "",
                Email = member.Email ?? "",
                PhoneNumber = member.PhoneNumber ?? "",
                Gender = member.Gender ?? "",
                Address1 = member.Address1 ?? "",
                City = member.City ?? "",
                State = member.State ?? "",
                Zip = member.Zip ?? "",
                Birthdate = string.IsNullOrEmpty(member.Birthdate) ? "01/01/1001" : member.Birthdate
            };
        }

        static MemberRecord CreateMember(ServerData data, ExternalSignup signup)
        {
            var member = new MemberRecord
            {
                CustId = data.NextId(),
                FirstName = signup.FirstName ?? "",
                LastName = signup.LastName ?? "",
                Email = signup.Email ?? "",
                PhoneNumber = Digits(signup.PhoneNumber),
                Address1 = signup.Address ?? "",
                City = signup.City ?? "",
                State = signup.State ?? "",
                Zip = signup.Zip ?? "",
                Birthdate = string.IsNullOrEmpty(signup.Birthday) ? "01/01/1001" : signup.Birthday,
                AcceptsEmails = signup.AcceptsEmails ?? "N",
                AcceptsTexts = signup.AcceptsTexts ?? "N"
            };
            data.Members.Add(member);
            return member;
        }

        /// <summary>
        /// A new card number: the first configured prefix, padded with a running number to the
        /// first configured card length, not used by any card yet.
        /// </summary>
        static string GenerateCardNumber(ServerData data)
        {
            data.Config.TryGetValue("Card Prefix", out string prefixes);
            data.Config.TryGetValue("Valid Card Lengths", out string lengths);
            string prefix = Digits((prefixes ?? "63632602999").Split('\n')[0]);
            int length = int.TryParse((lengths ?? "18").Split('\n')[0].Trim(), out int l) ? l : 18;
            string number;
            do
            {
                number = prefix + data.NextId().ToString(CultureInfo.InvariantCulture).PadLeft(length - prefix.Length, '0');
            }
            while (data.FindCard(number) != null);
            return number;
        }

        static List<Dictionary<string, object>> SignupAnswer(string message, string cardNumber)
        {
            return new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> { ["error_message"] = message, ["card_num"] = cardNumber }
            };
        }

        static object PointsByCardId(ServerData data, int cardId)
        {
            CardRecord card = data.Cards.FirstOrDefault(c => c.CardId == cardId);
            if (card == null)
            {
                return ServerHost.NotFound("card");
            }
            return card.Points;
        }

        internal static string Digits(string text)
        {
            return new string((text ?? "").Where(char.IsDigit).ToArray());
        }
    }
}
