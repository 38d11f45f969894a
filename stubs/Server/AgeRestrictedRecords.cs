// Stand-in for the secure web API's age-restricted part (MobileApp/): the account's flags, the
// offers site's settings and token, and the verification records of both programmes.
using System.Globalization;
using TemplateApp.Models;

namespace TemplateApp.Server
{
    /// <summary>
    /// Routes of the age-restricted area. Verification records are found by id, by card and
    /// customer, or by name, city and birth date, and saved (inserted or updated) with their
    /// status.
    /// </summary>
    internal static class AgeRestrictedRecords
    {
        public static void Map(WebApplication app, ServerData data)
        {
            ServerHost.Post<string>(app, data, "/MobileApp/SelectAccountIDByAccountID", accountId =>
            {
                var rows = new List<Dictionary<string, object>>();
                if ((accountId ?? "").Trim() == data.Account.AccountId.ToString(CultureInfo.InvariantCulture))
                {
                    rows.Add(new Dictionary<string, object>
                    {
                        ["account_id"] = data.Account.AccountId,
                        ["account_name"] = data.Account.AccountName ?? "",
                        ["eaiv_enabled_flag"] = data.Account.EaivEnabledFlag ?? "N",
                        ["oda_enabled_flag"] = data.Account.OdaEnabledFlag ?? "N"
                    });
                }
                return rows;
            });

            ServerHost.Post<string>(app, data, "/MobileApp/SelectTalrizoRdcById", rdcId =>
            {
                var rows = new List<Dictionary<string, object>>();
                RdcRecord rdc = data.Rdcs.FirstOrDefault(r => r.TalrizoRdcId.ToString(CultureInfo.InvariantCulture) == (rdcId ?? "").Trim());
                if (rdc != null)
                {
                    RenewTokens(rdc);
                    rows.Add(new Dictionary<string, object>
                    {
                        ["talrizo_rdc_id"] = rdc.TalrizoRdcId,
                        ["talrizo_rdc_name"] = rdc.TalrizoRdcName ?? "",
                        ["account_id"] = data.Account.AccountId,
                        ["oath_key"] = rdc.OathKey ?? "",
                        ["application_secret"] = rdc.ApplicationSecret ?? "",
                        ["application_id"] = rdc.ApplicationId ?? "",
                        ["oda_key"] = rdc.OdaKey ?? "",
                        ["api_email"] = rdc.ApiEmail ?? "",
                        ["mobile_url"] = rdc.MobileUrl ?? "",
                        ["eaiv_enabled_flag"] = rdc.EaivEnabledFlag ?? "N",
                        ["oauth_token_uat"] = rdc.OauthTokenUat ?? "",
                        ["oauth_token_uat_expiration"] = MobileApi.FormatDate(rdc.OauthTokenUatExpiration),
                        ["oauth_token_prod"] = rdc.OauthTokenProd ?? "",
                        ["oauth_token_prod_expiration"] = MobileApi.FormatDate(rdc.OauthTokenProdExpiration)
                    });
                }
                return rows;
            });

            ServerHost.Post<TalrizoEAIVCust>(app, data, "/MobileApp/SelectTalrizoEAIVCustByModel", request =>
            {
                EaivRecord record = FindEaiv(data, request);
                var rows = new List<Dictionary<string, object>>();
                if (record != null)
                {
                    rows.Add(new Dictionary<string, object>
                    {
                        ["talrizo_eaiv_cust_id"] = record.TalrizoEaivCustId,
                        ["eaiv_status"] = record.EaivStatus,
                        ["card_id"] = record.CardId,
                        ["cust_id"] = record.CustId,
                        ["account_id"] = record.AccountId,
                        ["card_num"] = record.CardNum ?? "",
                        ["lex_id"] = record.LexId ?? "",
                        ["first_name"] = record.FirstName ?? "",
                        ["last_name"] = record.LastName ?? "",
                        ["address"] = record.Address ?? "",
                        ["city"] = record.City ?? "",
                        ["state"] = record.State ?? "",
                        ["zip"] = record.Zip ?? "",
                        ["email_addr"] = record.Email ?? "",
                        ["birth_date"] = record.Dob ?? "",
                        ["phone"] = record.Phone ?? "",
                        ["tobacco_responses"] = record.TobaccoResponses ?? ""
                    });
                }
                return rows;
            });

            ServerHost.Post<TalrizoEAIVCust>(app, data, "/MobileApp/UpdateTalrizoEAIVCustByModel", request =>
            {
                EaivRecord record = FindEaiv(data, request);
                if (record == null)
                {
                    record = new EaivRecord { TalrizoEaivCustId = data.NextId() };
                    data.EaivRecords.Add(record);
                }
                record.CardId = request.card_id > 0 ? request.card_id : record.CardId;
                record.CustId = request.cust_id > 0 ? request.cust_id : record.CustId;
                record.AccountId = request.account_id > 0 ? request.account_id : data.Account.AccountId;
                record.CardNum = CardNumberOf(data, request.card_num, record.CardId) ?? record.CardNum;
                record.LexId = request.lex_id ?? record.LexId;
                record.EaivStatus = request.eaiv_status;
                record.FirstName = request.first_name ?? record.FirstName;
                record.LastName = request.last_name ?? record.LastName;
                record.Address = request.address ?? record.Address;
                record.City = request.city ?? record.City;
                record.State = request.state ?? record.State;
                record.Zip = request.zip ?? record.Zip;
                record.Email = request.email ?? record.Email;
                record.Dob = NormalizeDate(request.dob) ?? record.Dob;
                record.Phone = request.phone ?? record.Phone;
                record.TobaccoResponses = request.tobaccoResponses ?? record.TobaccoResponses;
                record.Channel = request.channel ?? record.Channel;
                record.LastModifiedUser = request.last_modified_user ?? record.LastModifiedUser;
                record.LastModifiedDate = DateTime.Now;
                Console.WriteLine($"[server] verification record {record.TalrizoEaivCustId} ({record.FirstName} {record.LastName}) now has status {record.EaivStatus}");
                return record.TalrizoEaivCustId;
            });

            ServerHost.Post<CyrotorAgeVerificationCust>(app, data, "/MobileApp/SelectCyrotorAgeVerificationCustByModel", request =>
            {
                CyrotorRecord record = FindCyrotor(data, request);
                var rows = new List<Dictionary<string, object>>();
                if (record != null)
                {
                    rows.Add(new Dictionary<string, object>
                    {
                        ["cyrotor_age_verification_cust_id"] = record.CyrotorAgeVerificationCustId,
                        ["card_id"] = record.CardId,
                        ["cust_id"] = record.CustId,
                        ["account_id"] = record.AccountId,
                        ["card_num"] = record.CardNum ?? "",
                        ["lex_id"] = record.LexId ?? "",
                        ["age_verification_status"] = record.AgeVerificationStatus,
                        ["first_name"] = record.FirstName ?? "",
                        ["last_name"] = record.LastName ?? "",
                        ["address"] = record.Address ?? "",
                        ["city"] = record.City ?? "",
                        ["state"] = record.State ?? "",
                        ["zip"] = record.Zip ?? "",
                        ["email_addr"] = record.EmailAddr ?? "",
                        ["birth_date"] = record.BirthDate ?? "",
                        ["phone"] = record.Phone ?? "",
                        ["rbds_code"] = record.RbdsCode ?? ""
                    });
                }
                return rows;
            });

            ServerHost.Post<CyrotorAgeVerificationCust>(app, data, "/MobileApp/UpdateCyrotorAgeVerificationCustByModel", request =>
            {
                CyrotorRecord record = FindCyrotor(data, request);
                if (record == null)
                {
                    record = new CyrotorRecord { CyrotorAgeVerificationCustId = data.NextId() };
                    data.CyrotorRecords.Add(record);
                }
                record.CardId = request.card_id > 0 ? request.card_id : record.CardId;
                record.CustId = request.cust_id > 0 ? request.cust_id : record.CustId;
                record.AccountId = request.account_id > 0 ? request.account_id : data.Account.AccountId;
                record.CardNum = CardNumberOf(data, request.card_num, record.CardId) ?? record.CardNum;
                record.LexId = request.lex_id ?? record.LexId;
                record.AgeVerificationStatus = request.age_verification_status;
                record.FirstName = request.first_name ?? record.FirstName;
                record.LastName = request.last_name ?? record.LastName;
                record.Address = request.address ?? record.Address;
                record.City = request.city ?? record.City;
                record.State = request.state ?? record.State;
                record.Zip = request.zip ?? record.Zip;
                record.EmailAddr = request.email_addr ?? record.EmailAddr;
                record.BirthDate = NormalizeDate(request.birth_date) ?? record.BirthDate;
                record.Phone = request.phone ?? record.Phone;
                record.RbdsCode = request.rbds_code ?? record.RbdsCode;
                record.LastModifiedDate = DateTime.Now;
                Console.WriteLine($"[server] second-programme record {record.CyrotorAgeVerificationCustId} ({record.FirstName} {record.LastName}) now has status {record.AgeVerificationStatus}");
                return record.CyrotorAgeVerificationCustId;
            });
        }

        /// <summary>
        /// A token within a minute of its expiry is replaced by a new one.
        /// </summary>
        static void RenewTokens(RdcRecord rdc)
        {
            DateTime limit = DateTime.UtcNow.AddMinutes(1);
            if (string.IsNullOrEmpty(rdc.OauthTokenProd) || rdc.OauthTokenProdExpiration <= limit)
            {
                rdc.OauthTokenProd = "prod-" + Guid.NewGuid().ToString("N");
                rdc.OauthTokenProdExpiration = DateTime.UtcNow.AddMinutes(rdc.TokenLifetimeMinutes);
            }
            if (string.IsNullOrEmpty(rdc.OauthTokenUat) || rdc.OauthTokenUatExpiration <= limit)
            {
                rdc.OauthTokenUat = "uat-" + Guid.NewGuid().ToString("N");
                rdc.OauthTokenUatExpiration = DateTime.UtcNow.AddMinutes(rdc.TokenLifetimeMinutes);
            }
        }

        static EaivRecord FindEaiv(ServerData data, TalrizoEAIVCust request)
        {
            return data.EaivRecords.FirstOrDefault(r => request.talrizo_eaiv_cust_id > 0 && r.TalrizoEaivCustId == request.talrizo_eaiv_cust_id)
                ?? data.EaivRecords.FirstOrDefault(r => request.card_id > 0 && request.cust_id > 0 && r.CardId == request.card_id && r.CustId == request.cust_id)
                ?? data.EaivRecords.FirstOrDefault(r => SamePerson(request.first_name, request.last_name, request.city, request.dob, r.FirstName, r.LastName, r.City, r.Dob));
        }

        static CyrotorRecord FindCyrotor(ServerData data, CyrotorAgeVerificationCust request)
        {
            return data.CyrotorRecords.FirstOrDefault(r => request.cyrotor_age_verification_cust_id > 0 && r.CyrotorAgeVerificationCustId == request.cyrotor_age_verification_cust_id)
                ?? data.CyrotorRecords.FirstOrDefault(r => request.card_id > 0 && request.cust_id > 0 && r.CardId == request.card_id && r.CustId == request.cust_id)
                ?? data.CyrotorRecords.FirstOrDefault(r => SamePerson(request.first_name, request.last_name, request.city, request.birth_date, r.FirstName, r.LastName, r.City, r.BirthDate));
        }

        /// <summary>
        /// Name, city and birth date all given and all equal (case and spaces aside).
        /// </summary>
        static bool SamePerson(string first, string last, string city, string dob, string recordFirst, string recordLast, string recordCity, string recordDob)
        {
            if (string.IsNullOrWhiteSpace(first) || string.IsNullOrWhiteSpace(last) || string.IsNullOrWhiteSpace(city) || NormalizeDate(dob) == null)
            {
                return false;
            }
            return Same(first, recordFirst) && Same(last, recordLast) && Same(city, recordCity) && NormalizeDate(dob) == NormalizeDate(recordDob);
        }

        static bool Same(string a, string b)
        {
            return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        static string CardNumberOf(ServerData data, string cardNum, int cardId)
        {
            if (!string.IsNullOrEmpty(cardNum))
            {
                return cardNum;
            }
            return data.Cards.FirstOrDefault(c => cardId > 0 && c.CardId == cardId)?.CardNumber;
        }

        /// <summary>
        /// yyyy-MM-dd from yyyy-MM-dd or yyyyMMdd; null for anything else.
        /// </summary>
        internal static string NormalizeDate(string date)
        {
            if (DateTime.TryParseExact((date ?? "").Trim(), new[] { "yyyy-MM-dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
            {
                return parsed.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return null;
        }
    }
}
