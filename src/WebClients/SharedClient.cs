/*
 * Talks to the app's web API over HTTP. Each method builds one POST with
 * Http.GeneratePostRequestMessage, carrying a single payload such as an account id, a card number
 * or a model. It sends the request on the shared HttpClient and turns the reply into the expected
 * type with Encryption.DecryptResponse. Account and program ids come from StaticUtilities, while
 * device id, card id, cached point balance and the last message check date are read from or
 * written to DeviceSpecRepository; a few results are stored in LoadedData. Failure handling
 * differs by method: many return -1, null, an empty string or an empty collection, and others let
 * the exception reach the caller. Program 164 sends three calls to alternate endpoints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PatronPoints.Net;
using TemplateApp.Models;
using TemplateApp.Utilities;
using Location = TemplateApp.Models.Location;
using DeviceLoyaltyMember = TemplateApp.Models.DeviceLoyaltyMember;
using TemplateApp.SqliteEntities;
using System.Reflection;
using TemplateApp.SqliteRepositories;
using System.Linq;

using System.Net.Http.Headers;

namespace TemplateApp.WebClients
{
    /// <summary>
    /// Holds no per-call state besides the shared client. Methods read the account and program ids
    /// from StaticUtilities at the moment they are called, so those values must be set before any
    /// request is made.
    /// </summary>
    public static class SharedClient
    {
		/// <summary>
		/// All four base addresses read the same TEMPLATEAPP_API_URL variable, so when it is set
		/// they are identical. Trailing slashes are trimmed and exactly one is appended, so a value
		/// ending in two slashes still gives a single slash before each endpoint path. When the
		/// variable is unset, _baseUrl and _imageUrl share one fallback host and the two secure
		/// fields share another. Each value is computed once, when the type is initialized, so
		/// later changes to the variable have no effect.
		/// </summary>
		public static readonly string _baseUrl = (Environment.GetEnvironmentVariable("TEMPLATEAPP_API_URL")?.TrimEnd('/') ?? "https://mobilewebapi.example") + "/";
        public static readonly string _imageUrl = (Environment.GetEnvironmentVariable("TEMPLATEAPP_API_URL")?.TrimEnd('/') ?? "https://mobilewebapi.example") + "/";
        public static readonly string _secureWebApiUrl = (Environment.GetEnvironmentVariable("TEMPLATEAPP_API_URL")?.TrimEnd('/') ?? "https://webapi.example") + "/";
        public static readonly string _prodSecureWebApiUrl = (Environment.GetEnvironmentVariable("TEMPLATEAPP_API_URL")?.TrimEnd('/') ?? "https://webapi.example") + "/";

		/// <summary>
		/// One HttpClient instance serves every request in the class. It is passed by reference to
		/// Http.GeneratePostRequestMessage on each call, so that helper is able to assign the
		/// field; the following SendAsync then uses whatever instance the field holds.
		/// </summary>
		static HttpClient client = new HttpClient();

		/// <summary>
		/// Returns a map from planet name to moon names. Rows are grouped by runs of equal
		/// planet_name in the order the server returns them, so that order decides the grouping.
		/// Example: the rows (A,m1), (A,m2 with deleted_flag Y), (B,m3) give A=[m1] and B=[m3]. An
		/// exception returns whatever the dictionary holds at that point, which may be partial or
		/// empty.
		/// </summary>
		public static async Task<Dictionary<string, string[]>> GetPlanetMenuSettings()
		{
			Dictionary<string, string[]> results = new Dictionary<string, string[]>();

			try
			{
				int acctID = StaticUtilities.StaticAccountIdInt;

				string url = _baseUrl + "PlanetLayout/GetPlanetLayoutDataByAccountId";

				using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, acctID, ref client))
				using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
				{
					DataTable dt = await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);

					// With no rows the dictionary stays empty, and LoadedData.excludedPlanets
					// keeps its previous value because it is only assigned inside this branch.
					if (dt.Rows.Count > 0)
					{
						//holds the excluded planets in the order they appeared
						List<string> excluded = new List<string>();

						//assign first one to currentPlanet
						string currentPlanet = dt.Rows[0]["planet_name"].ToString();

						//add to excluded list if it is flagged
						if (dt.Rows[0]["exclude_from_home_flag"].ToString() == "Y")
						{
							excluded.Add(dt.Rows[0]["planet_name"].ToString());
						}

						// Collects the moons of the current run. The list is replaced rather than
						// cleared after a run closes, and ToArray has already copied it, so stored
						// arrays do not change afterwards.
						List<string> currentMoons = new List<string>();

						foreach (DataRow moon in dt.Rows)
						{
							// A change of planet_name closes the previous run. The exclusion check
							// that follows looks at the row that starts the new run, matching the
							// check on the first row above, so only the first row of each run
							// decides whether that planet is listed as excluded.
							if (moon["planet_name"].ToString() != currentPlanet)
							{
								if (moon["exclude_from_home_flag"].ToString() == "Y")
								{
									excluded.Add(moon["planet_name"].ToString());
								}

								// If a planet's rows come back in two separate runs, ContainsKey
								// keeps the first run and the later run's moons are dropped.
								// TryAdd after the loop applies the same rule to the final run.
								if (!results.ContainsKey(currentPlanet))
								{
									results.Add(currentPlanet, currentMoons.ToArray());
								}

								currentPlanet = moon["planet_name"].ToString();
								currentMoons = new List<string>();

								
							}

							// The row that opened a new run also reaches this point, so its moon
							// is added to the new planet. A moon is skipped when deleted_flag is
							// "Y", or when reading either column throws.
							try
							{
								if (moon["deleted_flag"].ToString() != "Y")
								{
									currentMoons.Add(moon["moon_name"].ToString());
								}
							}
							catch { }

							
						}


						//we need to add the last one, unless its planet already has a group
						results.TryAdd(currentPlanet, currentMoons.ToArray());

						//we need to set the excluded planets
						LoadedData.excludedPlanets = excluded.ToArray();
					}


				}




			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached)
				{
					Console.WriteLine(ex);
				}
			}

			return results;


		}


	/// <summary>
	/// Returns the account's locations from the secure host. An exception leaves the empty list
	/// created above. Otherwise the result is exactly what DecryptResponse produced.
	/// </summary>
	public static async Task<List<Location>> GetLocations()
        {

			List<Location> results = new List<Location>();

			try
			{
                int ACCOUNT_ID = StaticUtilities.StaticAccountIdInt;

                string url = _secureWebApiUrl + "MobileApp/GetLocationsByAccountId";

				using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, ACCOUNT_ID, ref client))
				using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
				{
					results = await Encryption.DecryptResponse<List<Location>>(responseMessage).ConfigureAwait(false);
				}




			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached)
				{
					Console.WriteLine(ex);
				}
			}

			return results;


		}



		/// <summary>
		/// Starts both location requests before awaiting either, so they run concurrently. Neither
		/// helper catches exceptions. Task.WhenAll waits for both to finish, then rethrows a
		/// failure from either through this await.
		/// </summary>
		public static async Task GetOneLocationDealsAndCoupons(int locationId)
        {
			List<Task> tasks = new List<Task>();

			tasks.Add(GetLocationCoupons(locationId));
			tasks.Add(GetLocationDeals(locationId));

			//run everything
			await Task.WhenAll(tasks).ConfigureAwait(false);

		}


		/// <summary>
		/// Fetches the coupon ids for one store and stores them on the first matching entry of
		/// LoadedData.locations. The location must already be in that list; if nothing matches, the
		/// fetched ids are discarded. GetLocationDeals writes StoreDealIds instead, so the two
		/// concurrent calls set different properties of the same Location.
		/// </summary>
		static async Task GetLocationCoupons(int locationId)
		{

			string url = _baseUrl + "Data/GetStoreCoupons";
            using (var requestMessage = Http.GeneratePostRequestMessage(url, locationId, ref client))
			using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
			{
				var results = await Encryption.DecryptResponse<List<int>>(responseMessage).ConfigureAwait(false);

				//assign the results to the location.
				foreach (Location loc in LoadedData.locations)
				{
					if (loc.LocationId == locationId)
					{
						loc.StoreCouponIds = results;
						return;
					}
				}
			}
		}



		/// <summary>
		/// Same flow as GetLocationCoupons, but reads the Data/GetStoreDeals endpoint and sets
		/// StoreDealIds on the matching location.
		/// </summary>
		static async Task GetLocationDeals(int locationId)
		{
			string url = _baseUrl + "Data/GetStoreDeals";
            using (var requestMessage = Http.GeneratePostRequestMessage(url, locationId, ref client))
			using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
			{
				var results = await Encryption.DecryptResponse<List<int>>(responseMessage).ConfigureAwait(false);

				//assign the results to the location.
				foreach (Location loc in LoadedData.locations)
				{
					if (loc.LocationId == locationId)
					{
						loc.StoreDealIds = results;
						return;
					}
				}
			}
		}


		/// <summary>
		/// Only decryption is inside the try. A failed send propagates to the caller, while a reply
		/// that cannot be decrypted gives an empty list of deals.
		/// </summary>
		public static async Task<List<Deal>> GetDeals()
		{
			string url = _baseUrl + "Data/GetDealsCompanyId";

			int ACCOUNT_ID = StaticUtilities.StaticAccountIdInt;


			using (var requestMessage = Http.GeneratePostRequestMessage(url, ACCOUNT_ID, ref client))
			using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
			{
				try
				{
					return await Encryption.DecryptResponse<List<Deal>>(responseMessage).ConfigureAwait(false);
				}
				catch 
				{
					return new List<Deal>();
				}
			}

		}
		/// <summary>
		/// Same split as GetDeals: send failures propagate to the caller, and a reply that cannot
		/// be decrypted gives an empty list of coupons.
		/// </summary>
		public static async Task<List<Coupon>> GetCoupons()
		{

            string url = _baseUrl + "Data/GetCouponsCompanyId";

			int ACCOUNT_ID = StaticUtilities.StaticAccountIdInt;


			using (var requestMessage = Http.GeneratePostRequestMessage(url, ACCOUNT_ID, ref client))
			using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
			{
				try
				{
                    return await Encryption.DecryptResponse<List<Coupon>>(responseMessage).ConfigureAwait(false);
				}
				catch 
				{
					return new List<Coupon>();
				}
			}

		}

        #region RegisterDevice

        /// <summary>
        /// Called when the user registers the device, and specifes they are part of the account
        /// Then creates the device id and returns to the device
        /// </summary>
        /// <returns>The device identifier - if less than 0, account does not exist</returns>
        /// <param name="fcmToken">Fcm token - A token to listen for notifications</param>
        /// <param name="internalId">Internal identifier - 1 most likely, but could be another one</param>
        public static async Task<int> RegisterDevice(string fcmToken, string internalId)
		{

			// A failure is logged and thrown on, so the caller does not take it for the -1 of an
			// account that does not exist.
			try
			{
				// The request carries the notification token, the account id taken from
				// StaticUtilities at call time, the caller's internal id and DeviceType 2.
				// UpdateDeviceInfo later sends the same account id and device type.
				DeviceData deviceData = new DeviceData
				{
					FCMToken = fcmToken,
					AccountId = StaticUtilities.StaticAccountIdInt,
					InternalId = internalId,
					DeviceType = 2
				};

                // Per the method's documentation, a value below zero in the reply means the
                // account does not exist.
                string url = _baseUrl + "DeviceMessaging/RegisterDevice";

				using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, deviceData, ref client))
				using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
				{
					//return deviceId
					return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
				}
			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached)
				{
					Console.WriteLine(ex);
				}
				throw;
			}




		}

		//we return an int to tell us whether or not it was successful
		public static async Task<int> UpdateDeviceInfo(string fcmToken, int deviceId)
		{

            // Has no try, so network and decryption errors reach the caller. The stored device id
            // is sent with the new token, under the same account id and DeviceType as
            // registration.
            DeviceData deviceData = new DeviceData
			{
				FCMToken = fcmToken,
				DeviceId = deviceId,
				AccountId = StaticUtilities.StaticAccountIdInt,
				DeviceType = 2
			};

            string url = _baseUrl + "DeviceMessaging/UpdateDevice";

            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, deviceData, ref client))
			using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
			{
				return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);

			}

        }



        #endregion

        /// <summary>
        /// Any error gives an empty dictionary. A row whose value is DBNull is left out, so its
        /// default is used, and of a duplicate attribute_name the first row is kept.
        /// </summary>
        public static async Task<Dictionary<string, string>> GetConfigAttributes()
        {
            try
            {
                int acctId = StaticUtilities.StaticAccountIdInt;

                string url = _baseUrl + "Config/GetAllConfigByAccountId";

                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, acctId, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    DataTable dt = await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);

                    Dictionary<string, string> dictionary = new Dictionary<string, string>();

                    foreach (DataRow dr in dt.Rows)
                    {
                        // The pattern test skips any value that is not a string, which covers
                        // DBNull. The cast of attribute_name has no such test: a DBNull name
                        // throws, and the catch below then discards every row already read.
                        if (dr["value"] is string value) dictionary.TryAdd((string)dr["attribute_name"], value);
                    }

                    return dictionary;
                }
            }
            catch
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Changed for New Mobile App Call to check if the user has already been Registered.
        /// </summary>
        /// <returns>The card member user model</returns>
        /// <param name="pRequest">P request.</param>
        public static async Task<CardMemberUser> ValidatePostGresCredentials(ValidateCardRequest pRequest)
        {
            // Any exception is written to the console when a debugger is attached, and the method
            // returns null. A successful call returns whatever DecryptResponse produced for the
            // card member.
            try
            {
                  string url = _secureWebApiUrl + "MobileLoyaltyCustomer/SelectCardMemberUserZenvolorBunker";

                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, pRequest, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<CardMemberUser>(responseMessage).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
                return null;
            }
        }

        #region New MobileApp Methods

        public static async Task<List<CardClub>> GetClubsByCardNumber(string cardNumber)
        {
            var results = new List<CardClub>();
            DataTable dt;
            // dt is declared outside the try so that both the fetched table and the empty fallback
            // reach the loop below.
            try
            {
                string url = _secureWebApiUrl + "MobileApp/GetClubsByCardNumber";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, cardNumber, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    dt = await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
                }
            }
            catch
            {
                // A failed fetch or decryption is replaced by an empty table, so the method
                // returns an empty list instead of throwing.
                dt = new DataTable();
            }
            // The conversions here run outside the try. A number_items_needed or
            // number_items_current value that Convert.ToInt32 cannot read throws to the caller,
            // and the clubs already built are lost.
            foreach (DataRow dr in dt.Rows)
            {
                results.Add(new CardClub()
                {
                    PromoDesc = dr["promo_desc"].ToString(),
                    Requirement = Convert.ToInt32(dr.GetValueAsString("number_items_needed")),
                    CurrentAmount = Convert.ToInt32(dr.GetValueAsString("number_items_current")),
                    ImageFileName = dr.GetValueAsString("image_filename")
                });
            }
            dt?.Dispose();
            return results;
        }

        /// <summary>
        /// Unlike GetClubsByCardNumber, the row loop is inside the try. A row that fails to convert
        /// ends the loop, and the method returns the redemptions added before that row. The using
        /// disposes the table in both cases.
        /// </summary>
        public static async Task<List<Redemption>> GetRedemptionsByCardNumber(string cardNumber)
        {
            var results = new List<Redemption>();
            try
            {
                string url = _secureWebApiUrl + "MobileApp/GetRedemptionsByCardNumber";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, cardNumber, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                using (DataTable dt = await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false))
                {
                    // Each row gives one Redemption, with its Cost read from points_needed as an
                    // int. The title, item number and image name are read through GetValueAsString
                    // and stored as they come back.
                    foreach (DataRow dr in dt.Rows)
                    {
                        results.Add(new Redemption()
                        {
                            Cost = Convert.ToInt32(dr.GetValueAsString("points_needed")),
                            Title = dr.GetValueAsString("promo_desc"),
                            ItemNumber = dr.GetValueAsString("item_num"),
                            ImageFileName = dr.GetValueAsString("image_filename")
                        });
                    }
                }
            }
            catch { }
            return results;
        }

        #endregion

        #region Device_LoyaltyMember
        public static async Task<int> InsertDeviceLoyaltyMember(DeviceLoyaltyMember deviceLoyaltyMember)
        {
            // Starts at -1 and is replaced only by a decrypted reply, so any exception in sending
            // or decrypting leaves -1 as the result.
            int result = -1;
            try
            {
                string url = _baseUrl + "DeviceMessaging/InsertDeviceLoyaltyMember";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, deviceLoyaltyMember, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    result = await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Signs the device loyalty member in by executing the Web API as async
        /// </summary>
        /// <returns>The device loyalty member rows affected.</returns>
        /// <param name="deviceLoyaltyMember">Object of type deviceLoyaltyMember to pass into the webapi as json</param>
        public static async Task<int> SignInDeviceLoyaltyMember(DeviceLoyaltyMember deviceLoyaltyMember)
        {
            // Any exception gives -1 in place of the rows-affected count; no failure details reach
            // the caller.
            try
            {
                string url = _baseUrl + "DeviceMessaging/SignInDeviceLoyaltyMember";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, deviceLoyaltyMember, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
                }
            }
            catch 
            {
                return -1;
            }
        }

        /// <summary>
        /// Signs the device loyalty member out executing the Web API as async
        /// </summary>
        /// <returns>The device loyalty member rows affected.</returns>
        /// <param name="deviceLoyaltyMember">Object of type deviceLoyaltyMember to pass into the webapi as json</param>
        public static async Task<int> SignOutDeviceLoyaltyMember(DeviceLoyaltyMember deviceLoyaltyMember)
        {
            // Same contract as SignInDeviceLoyaltyMember: the decrypted rows-affected count, or -1
            // on any exception.
            try
            {
                string url = _baseUrl + "DeviceMessaging/SignOutDeviceLoyaltyMember";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, deviceLoyaltyMember, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {

                    return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
                }
            }
            catch 
            {
                return -1;
            }
        }
        #endregion

        #region Card_Transaction_History

        /// <summary>
        /// Program 164 is sent to a different endpoint. The same id switch is used in
        /// UpdateCardMemberUserZenvolorBunker and GetUpdatedPointsTotal. Any failure gives an empty
        /// table, never null.
        /// </summary>
        public static async Task<DataTable> SelectCardTransactionsZenvolorServer(string cardTransactionsRequest)
        {
            string url = _secureWebApiUrl + "MobileLoyaltyCustomer/SelectCardTransactionsZenvolorServer";

            // Only the endpoint changes for program 164. The payload is the same trimmed request
            // string.
            if (StaticUtilities.StaticProgramIdInt == 164)
            {
                url = _secureWebApiUrl + "MobileLoyaltyCustomer/SelectCardTransactionsEvvaNorServer";
            }

            try
            {
                // Trimming happens inside the try. GetTransactionHistory builds this string as the
                // card id and two dates joined by pipes.
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, cardTransactionsRequest.Trim(), ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
                }
            }
            catch
            {
                return new DataTable();
            }
        }


        /// <summary>
        /// Builds "card|start|end", where card is the decrypted UserCardId device spec and both
        /// dates are formatted as yyyy-MM-dd, so the time of day is dropped. For example, card
        /// 12345 gives "12345" followed by the two formatted dates, each after a pipe. Reading and
        /// decrypting the card id happen outside any try, so a failure there throws to the caller.
        /// Server failures come back as an empty table and so produce an empty list.
        /// </summary>
        public static async Task<List<Transaction>> GetTransactionHistory(DateTime startDate, DateTime endDate)
        {

            var stringBuilder = new StringBuilder();

            string decryptedCardId = StaticUtilities.Decrypt(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardId").KeyValue);

            stringBuilder.Append(decryptedCardId);
            stringBuilder.Append("|");
            stringBuilder.Append(startDate.ToString("yyyy-MM-dd"));
            stringBuilder.Append("|");
            stringBuilder.Append(endDate.ToString("yyyy-MM-dd"));

            DataTable data = await SelectCardTransactionsZenvolorServer(stringBuilder.ToString()).ConfigureAwait(false);
            return GetTransactionsFromDataTable(data);
        }

        /// <summary>
        /// Converts rows one at a time. A row whose cast or parse throws is skipped without notice,
        /// for example a DBNull name or type, or an unreadable date or amount. DateTime.Parse and
        /// Convert.ToDecimal on strings use the current culture.
        /// </summary>
        private static List<Transaction> GetTransactionsFromDataTable(DataTable data)
        {
            List<Transaction> results = new List<Transaction>();

            foreach (DataRow row in data.Rows)
            {
                try
                {
                    Transaction transaction = new Transaction
                    {
                        Date = DateTime.Parse(row["trans_date"].ToString()),
                        StoreName = (string)row["name"],
                        TransactionType = (string)row["trans_type_desc"],
                        Amount = Convert.ToDecimal(row["sale_amount"].ToString()),
                        DiscountAmount = Convert.ToDecimal(row["discount_amount"].ToString()),
                        Points = Convert.ToInt32(row["points"].ToString()),
                        TransactionID = row["pos_sales_id"].ToString(),
                        TransactionDescription = row["trans_desc"].ToString()

                    };
                    results.Add(transaction);
                }
                catch { }
            }

            return results;
        }
        #endregion

        #region MobileApp2.0

        #region WebApi calls

        /// <summary>
        /// Has no try, so network and decryption errors reach the caller. Program 164 sends the
        /// model to the alternate _v2 endpoint. The reply is returned as the decrypted string.
        /// </summary>
        public static async Task<string> UpdateCardMemberUserZenvolorBunker(CardMemberUser cardMemberUserModel)
        {
            string url = _secureWebApiUrl + "MobileLoyaltyCustomer/UpdateCardMemberUserZenvolorBunker_v2";

            if (StaticUtilities.StaticProgramIdInt == 164)
            {
                url = _secureWebApiUrl + "MobileLoyaltyCustomer/UpdateCardMemberUserEvvaNorBunker_v2";

            }

            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, cardMemberUserModel, ref client))
            using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
            {
                return await Encryption.DecryptResponse<string>(responseMessage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Trimming is inside the try, so a null card number gives -1, just like any network or
        /// decryption failure.
        /// </summary>
        public static async Task<int> SelectProgramIdByCardNumber(string cardNum)
        {
            try
            {
                string url = _secureWebApiUrl + "MobileLoyaltyCustomer/SelectProgramIdByCardNumber";

                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, cardNum.Trim(), ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
                }
            }
            catch
            {
                return -1;
            }
        }


        #endregion

        #region Card Registration

        public static async Task<Dictionary<InputValidator.ReqType, RegistrationField>> SelectRegistrationFields()
        {
            var results = new Dictionary<InputValidator.ReqType, RegistrationField>();

            try
            {

                // The program id is sent as its string form, trimmed.
                string programId = StaticUtilities.StaticProgramIdString;

                string url = _secureWebApiUrl + "MobileApp/GetRegistrationFieldByProgramId";

                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, programId.Trim(), ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {

                    // Results are keyed by the field's type cast to InputValidator.ReqType. Fields
                    // whose FieldType is not a defined member are skipped. If two fields share a
                    // type, Add throws, and the catch then returns the fields gathered up to that
                    // point.
                    foreach (RegistrationField field in await Encryption.DecryptResponse<List<RegistrationField>>(responseMessage).ConfigureAwait(false))
                    {
                        if (Enum.IsDefined(typeof(InputValidator.ReqType), field.FieldType))
                        {
                            results.Add((InputValidator.ReqType)field.FieldType, field);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
            }
            return results;
        }

        /// <summary>
        /// Any failure gives null rather than an empty table, so callers have to check for null.
        /// GenerateCardSignup and ValidateCustomerAlternateId below follow the same rule.
        /// </summary>
        public static async Task<DataTable> RegisterCardSignup(ExternalSignup externalSignupModel)
        {

            try
            {
                string url = _secureWebApiUrl + "MobileLoyaltyCustomer/RegisterCardSignup";

                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, externalSignupModel, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same shape as RegisterCardSignup, but sends the model to the GenerateCardSignup
        /// endpoint; it returns null on any failure.
        /// </summary>
        public static async Task<DataTable> GenerateCardSignup(ExternalSignup externalSignupModel)
        {

            try
            {
                string url = _secureWebApiUrl + "MobileLoyaltyCustomer/GenerateCardSignup";

                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, externalSignupModel, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
                }
            }
            catch
            {
                return null;
            }
        }

        // This validates an Alternate ID and will
        // return ID Match and the Account on file
        public static async Task<DataTable> ValidateCustomerAlternateId(string validateRequest)
        {
            // validateRequest is trimmed inside the try, so a null argument also gives null.
            try
            {
                string url = _secureWebApiUrl + "MobileLoyaltyCustomer/ValidateCustomerAlternateId";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, validateRequest.Trim(), ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
                }
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Patron Interactions
        /// <summary>
        /// Sets interaction_date on the caller's object to the local current time before sending.
        /// The caller therefore sees the stamped date afterwards, even if the call fails. Any
        /// failure gives -1.
        /// </summary>
        public static async Task<int> UseCoupon(PromotionInteraction promotionInteraction)
        {
            try
            {
                promotionInteraction.interaction_date = DateTime.Now;
                string url = _baseUrl + "Data/UseCoupon";
                using (var requestMessage = Http.GeneratePostRequestMessage(url, promotionInteraction, ref client))
                using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Unlike UseCoupon, the interaction is sent as given, with whatever interaction_date the
        /// caller set. Any failure gives -1.
        /// </summary>
        public static async Task<int> ViewPromotion(PromotionInteraction promotionInteraction)
        {
            try
            {
                string url = _baseUrl + "Data/ViewPromotion";
                using (var requestMessage = Http.GeneratePostRequestMessage(url, promotionInteraction, ref client))
                using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
                }
            }
            catch
            {
                return -1;
            }
        }

        public static async Task<List<PromotionInteraction>> GetCouponUsageByPromotion(int promotionId)
        {
            string deviceIdString;
            // Without a stored device_id, no request is made and an empty list is returned.
            if (DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out deviceIdString))
            {


                // This conversion runs outside the try, so a stored device id that is not numeric
                // throws to the caller instead of giving an empty list.
                int deviceId = Convert.ToInt32(deviceIdString);
                PromotionInteraction promotionInteraction = new PromotionInteraction
                {
                    promotion_id = promotionId,
                    device_id = deviceId
                };

                try
                {
                    string url = _baseUrl + "Data/GetCouponUsageByDevice";

                    using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, promotionInteraction, ref client))
                    using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                    {

                        var dt = await Encryption.DecryptResponse<System.Data.DataTable>(responseMessage).ConfigureAwait(false);
                        var results = new List<PromotionInteraction>();
                        // Each row becomes an interaction for the same promotion and device, dated
                        // by used_date. A row whose used_date cannot be converted, such as DBNull,
                        // throws; the catch then returns an empty list and drops the rows already
                        // read.
                        foreach (DataRow row in dt.Rows)
                        {



                            results.Add(new PromotionInteraction()
                            {
                                promotion_id = promotionId,
                                device_id = deviceId,
                                interaction_date = Convert.ToDateTime(row["used_date"])
                            });
                        }
                        return results;
                    }
                }
                catch
                {
                    return new List<PromotionInteraction>();
                }
            }
            else
            {
                return new List<PromotionInteraction>();
            }

        }

        #endregion

        #region GetPoints
        /// <summary>
        /// Returns the fresh balance when the server answers, and otherwise the cached
        /// UserCardPointBalance value. The fresh value is not written back to the cache here.
        /// </summary>
        public static async Task<int> GetUpdatedPointsTotal()
        {
            DeviceSpecRepository.TryGetDeviceSpecValue("UserCardPointBalance", out string total);

            // The cached balance must exist and be numeric. int.Parse runs before any try, so a
            // missing or non-numeric value throws to the caller.
            int prevTotal = int.Parse(total);

            var cardNumberDevSpec = DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardId");

            // With no stored card id, no request is made and the cached balance is returned.
            if (cardNumberDevSpec != null)
            {
                // The card id is decrypted and converted to an int outside the try, so a value
                // that does not convert throws to the caller.
                var cardNumber = Convert.ToInt32(StaticUtilities.Decrypt(cardNumberDevSpec.KeyValue));

                try
                {
                    // Program 164 uses a different endpoint. Both branches send the card number as
                    // an int and decrypt an int reply.
                    if (StaticUtilities.StaticProgramIdInt == 164)
                    {

                        string url = _secureWebApiUrl + "MobileLoyaltyCustomer/GetEvvaNorPointsByCardId";
                        using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, cardNumber, ref client))
                        using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                        {
                            return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);


                        }
                    }
                    else
                    {
                        string url = _secureWebApiUrl + "MobileLoyaltyCustomer/GetPointsByCardId";
                        using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, cardNumber, ref client))

                        using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                        {
                            return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
                        }
                    }

                   
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached)
                    {
                        Console.WriteLine(ex);
                    }
                }


            }

            // Reached when there is no stored card id or when the request failed, so the caller
            // gets the last cached balance.
            return prevTotal;
        }
        #endregion


        #region "Email Methods"
        /// <summary>
        /// Gives whether the server took the email. Every error is swallowed and gives false.
        /// </summary>
        public static async Task<bool> InsertEmail(Email emailModel)
        {
            try
            {
                // The only method that uses _prodSecureWebApiUrl. The reply body is never
                // decrypted; only the HTTP status decides the result.
                string url = _prodSecureWebApiUrl + "MobileApp/InsertEncryptedEmail";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, emailModel, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    return responseMessage.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Device Messaging

        public static async Task RegisterForInstallMessages()
        {
            string deviceId;
            // Does nothing without a stored device_id.
            if (DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out deviceId))
            {
                var installMessageRequest = new DeviceMessagesSinceDateRequest
                {
                    Topic = LoadedData.TopicBase,
                    DeviceId = Convert.ToInt32(deviceId),
                    NotificationTypeId = 2
                };

                // Has no try and no status check. A network failure throws to the caller, while an
                // error status is ignored because the response is disposed unread.
                string url = _baseUrl + "DeviceMessaging/RegisterForInstallMessages";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, installMessageRequest, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                { }
            }
        }

        /// <summary>
        /// Fetches messages sent since the stored LastDeviceMessageCheckDate, then moves that date
        /// forward. When no date is stored, the call only stores the current time and returns
        /// nothing, so messages from before that moment are not requested. Any exception is logged
        /// and the messages collected so far are returned.
        /// </summary>
        public static async Task<List<Message>> GetDeviceMessagesSinceDate()
        {
            var messages = new List<Message>();

            try
            {
                if (DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out string deviceId))
                {
                    if (DeviceSpecRepository.TryGetDeviceSpecValue("LastDeviceMessageCheckDate", out string lastCheckDate))
                    {
                        // The stored date is read back with Convert.ToDateTime in the current
                        // culture, matching the ToString used when it was written.
                        var dtLastCheckDate = Convert.ToDateTime(lastCheckDate);
                        var messageRequest = new DeviceMessagesSinceDateRequest
                        {
                            DeviceId = Convert.ToInt32(deviceId),
                            NotificationTypeId = 2,
                            Topic = LoadedData.TopicBase,
                            LastCheckDate = dtLastCheckDate
                        };

                        string url = _baseUrl + "DeviceMessaging/GetDeviceMessagesSinceDate";
                        using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, messageRequest, ref client))
                        using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                        {
                            //get the table
                            DataTable table = Encryption.DecryptResponse<System.Data.DataTable>(responseMessage).GetAwaiter().GetResult();
                            // The decrypted table is awaited synchronously. With no rows nothing
                            // is added, and the stored check date stays as it was.
                            if (table.Rows.Count > 0)
                            {
                                // Start from the last check date, so rows whose date cannot
                                // be read never move it back.
                                var maxDate = dtLastCheckDate;

                                foreach (DataRow row in table.Rows)
                                {
                                    // promotion_id is optional. An empty or unreadable value
                                    // leaves LinkedPromoId at -1.
                                    var promoId = -1;
                                    var promoIdString = row.GetValueAsString("promotion_id");
                                    if (!string.IsNullOrEmpty(promoIdString))
                                    {
                                        try
                                        {
                                            promoId = Convert.ToInt32(promoIdString);
                                        }
                                        catch { }
                                    }

                                    // If sent_date cannot be parsed, the message gets the current
                                    // time as its date, and the TryParse further down leaves that
                                    // row out of the newest sent date.
                                    var sentDate = DateTime.Now;

                                    try
                                    {
                                        sentDate = Convert.ToDateTime(row.GetValueAsString("sent_date"));
                                    }
                                    catch (Exception ex)
                                    {
                                        if (Debugger.IsAttached)
                                        {
                                            Console.WriteLine(ex);
                                        }
                                    }

                                    // Body and MessageString both take the body column.
                                    // NotificationId is converted without a guard: a bad value
                                    // ends the loop through the outer catch, which returns the
                                    // messages added so far without moving the check date.
                                    messages.Add(new Message
                                    {
                                        Body = row.GetValueAsString("body"),
                                        MessageString = row.GetValueAsString("body"),
                                        Title = row.GetValueAsString("title"),
                                        ReceivedDate = sentDate,
                                        DeletedFlag = "N",
                                        Read = false,
                                        NotificationId = Convert.ToInt32(row.GetValueAsString("notification_id")),
                                        ImageFileName = row.GetValueAsString("image_file_name"),
                                        LinkedPromoId = promoId
                                    });

                                    // A row whose sent_date fails TryParse yields
                                    // DateTime.MinValue, which never exceeds maxDate.
                                    DateTime.TryParse(row.GetValueAsString("sent_date"), out DateTime rowDateTime);

                                    // Example: with a last check of 10:00:00 and rows sent at
                                    // 10:05:00 and 10:07:30, maxDate ends at 10:07:30. One second
                                    // is added before storing, so the stored date becomes
                                    // 10:07:31.
                                    if (maxDate < rowDateTime)
                                    {
                                        maxDate = rowDateTime;
                                    }
                                }
                                //set the Last Check date
                                DeviceSpecRepository.UpSertDeviceSpec("LastDeviceMessageCheckDate", maxDate.AddSeconds(1).ToString());

                            }
                        }
                    }
                    else
                    {
                        // The first run seeds the check date with the local current time and
                        // returns the empty list.
                        DeviceSpecRepository.UpSertDeviceSpec("LastDeviceMessageCheckDate", DateTime.Now.ToString());

                    }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
            }
            return messages;
        }



        #endregion




        public static async Task<string> GetCompanyWebsiteUrl()
        {
            string result = "";
            // Starts empty and is replaced only by a decrypted reply. Exceptions are written to
            // the console under a debugger and are not passed on.
            try
            {
                string url = _secureWebApiUrl + "MobileApp/GetCompanyWebsiteUrl";
                using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(url, StaticUtilities.StaticAccountIdInt, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    result = await Encryption.DecryptResponse<string>(responseMessage).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
            }
            return result;
        }





        //This moves the user to a new program
        //Parameters
        //deviceLoyaltyMember - this is the device we have assigned and the card number
        //tgtProgramId - This becomes the ProgramId that we move the user to
        public static async Task UpdateSignInPointsNewMobileApp(DeviceLoyaltyMember deviceLoyaltyMember, int tgtProgramId)
        {
            try
            {
                string deviceId;
                // The device_id spec only decides whether the call is made. The device id that is
                // sent comes from deviceLoyaltyMember.
                if (DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out deviceId))
                {
                    // The phone number comes from the stored user account. If that lookup returns
                    // null, reading PhoneNumber throws and the catch swallows it, so no request is
                    // sent.
                    CardMemberUser userAccount = StaticUtilities.GetUserAccountInformation();
                    var deviceData = new PostgreSQLMobileDeviceUser
                    {

                        DeviceId = deviceLoyaltyMember.DeviceId.ToString(),
                        CardNumber = deviceLoyaltyMember.LoyaltyNumber,
                        PhoneCell = userAccount.PhoneNumber,
                        ProgramID = tgtProgramId
                    };

                    using (var requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/UpdateSignInPointsNewMobileApp", deviceData, ref client))
                    using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                    {
                        // The decrypted int is discarded. It is awaited only so that a failure in
                        // reading the reply lands in the catch.
                        await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
            }
        }


        public static async Task InsertTransAdd(TransAdd transAdd)
        {
            // Has no try and no status check: send failures throw to the caller, and error
            // statuses are ignored.
            using (var requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/InsertTransAdd", transAdd, ref client))
            using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
            { }
        }


        public static async Task<MobileSignUpPointsModel> GetSignupPoints(int tgtProgramId)
        {
            // Has no try. It returns whatever DecryptResponse produces for the program id, and
            // failures reach the caller.
            using (var requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/GetSignupPointsByProgramId", tgtProgramId, ref client))
            using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
            {
                return await Encryption.DecryptResponse<MobileSignUpPointsModel>(responseMessage).ConfigureAwait(false);
            }
        }

#region Talrizo Methods
        /// <summary>
        /// ESTABLISH TALRIZO VARIABLES 
        /// </summary>
        /// <returns>TalrizoOdaRdc</returns>
        public static async Task<TalrizoOdaRdc> SelectTalrizoRdcById()
        {
            TalrizoOdaRdc talrizoOdaRdc = null;
            // The row id defaults to "1" and is replaced by LoadedData.TalrizoSoleOdaId when that
            // is set. The same emptiness test decides further down whether the eaiv flag is
            // overridden.
            var rdc_id = "1";

            if (!string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId))
            {
                rdc_id = LoadedData.TalrizoSoleOdaId;
            }

            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/SelectTalrizoRdcById", rdc_id, ref client))
                {
                DataTable dtTalrizoOdaRdc;
                // The response is disposed right after decryption. The row is then read from the
                // decrypted table.
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                    dtTalrizoOdaRdc = await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
                talrizoOdaRdc = new TalrizoOdaRdc();
                    // Nothing here is guarded, and the method has no try. An empty table makes
                    // Rows[0] throw, and a DBNull in an id or expiration column makes Convert
                    // throw; every such failure reaches the caller.
                    DataRow drTalrizoOdaRdc = dtTalrizoOdaRdc.Rows[0];
                    talrizoOdaRdc.talrizo_rdc_id = Convert.ToInt32(drTalrizoOdaRdc["talrizo_rdc_id"]);
                    talrizoOdaRdc.talrizo_rdc_name = drTalrizoOdaRdc["talrizo_rdc_name"].ToString();
                    talrizoOdaRdc.account_id = Convert.ToInt32(drTalrizoOdaRdc["account_id"]);
                    talrizoOdaRdc.oath_key = drTalrizoOdaRdc["oath_key"].ToString();
                    talrizoOdaRdc.application_secret = drTalrizoOdaRdc["application_secret"].ToString();
                    talrizoOdaRdc.application_id = drTalrizoOdaRdc["application_id"].ToString();
                    talrizoOdaRdc.oda_key = drTalrizoOdaRdc["oda_key"].ToString();
                    talrizoOdaRdc.api_email = drTalrizoOdaRdc["api_email"].ToString();
                    talrizoOdaRdc.mobile_url = drTalrizoOdaRdc["mobile_url"].ToString();
                talrizoOdaRdc.eaiv_enabled_flag = drTalrizoOdaRdc["eaiv_enabled_flag"].ToString();
                    talrizoOdaRdc.oauth_token_uat = drTalrizoOdaRdc["oauth_token_uat"].ToString();
                    talrizoOdaRdc.oauth_token_uat_expiration = Convert.ToDateTime(drTalrizoOdaRdc["oauth_token_uat_expiration"]);
                    talrizoOdaRdc.oauth_token_prod = drTalrizoOdaRdc["oauth_token_prod"].ToString();
                    talrizoOdaRdc.oauth_token_prod_expiration = Convert.ToDateTime(drTalrizoOdaRdc["oauth_token_prod_expiration"]);

                // When no sole id is set, the eaiv flag read from the rdc row is replaced by the
                // account's own flag if that account row exists.
                if(string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId)){
                    // The account lookup runs while the first request message is still inside its
                    // using block. It uses the account id string from StaticUtilities.
                    DataTable dtAccount = await SelectAccountIDByAccountID(StaticUtilities.StaticAccountIdString).ConfigureAwait(false);

                    if (dtAccount != null && dtAccount.Rows.Count > 0)
                    {
                    talrizoOdaRdc.eaiv_enabled_flag = dtAccount.Rows[0]["eaiv_enabled_flag"].ToString();
                    }
                }
        }

            return talrizoOdaRdc;
        }

        public static async Task<DataTable> SelectAccountIDByAccountID(string accountId)
        {
            // Like the methods below it, this has no try, so every failure reaches the caller. Its
            // one caller here checks only for null or zero rows.
            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/SelectAccountIDByAccountID", accountId, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                return await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// This sub-routine executes the SelectTalrizoEAIVCustByModel Stored Proc.
        /// Used to determine if records exists
        /// </summary>
        /// <param name="requestTalrizoEAIVCust">The TalrizoEAIVCust object to look up</param>
        public static async Task<DataTable> SelectTalrizoEAIVCustByModel(TalrizoEAIVCust requestTalrizoEAIVCust)
        {
            // Posts the whole model to the secure host and returns the decrypted table as is.
            // UpdateTalrizoEAIVCustByModel pairs with it to record the outcome.
            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/SelectTalrizoEAIVCustByModel", requestTalrizoEAIVCust, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                return await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// This sub-routine executes the UpdateTalrizoEAIVCustByModel Stored Proc.
        /// Used to record the results
        /// </summary>
        /// <param name="talrizoEAIVCust">An TalrizoEAIV object</param>
        public static async Task<int> UpdateTalrizoEAIVCustByModel(TalrizoEAIVCust talrizoEAIVCust)
        {
            // Returns the decrypted int from the update reply. There is no fallback value, so
            // network or decryption errors reach the caller.
            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/UpdateTalrizoEAIVCustByModel", talrizoEAIVCust, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
        }



#endregion Talrizo Methods

        #region DigitalDataReposting Methods
        /// <summary>
        /// This sub-routine will update the RD and RE columns of the d_cust for Affiliated Retailers
        /// </summary>
        /// <param name="digitalDataReportingInfo">An object of ZenvolorDigital Reporting Information</param>
        public static async Task<int> UpdateDigitalDataReportingInformation(DigitalDataReportingInfo digitalDataReportingInfo)
        {
            // Unlike its neighbours, it posts to _baseUrl rather than the secure host. It returns
            // the decrypted int and has no fallback on failure.
            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(_baseUrl + "Data/UpdateDigitalDataReportingInformation", digitalDataReportingInfo, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
        }
        #endregion

        #region CyrotorAgeVerificationCust_Methods
        /// <summary>
        /// This sub-routine executes the SelectCyrotorAgeVerificationCustByModel Stored Proc.
        /// Used to determine if records exists
        /// </summary>
        /// <param name="requestCyrotorAgeVerificationCust">The CyrotorAgeVerificationCust object to look up</param>
        public static async Task<DataTable> SelectCyrotorAgeVerificationCustByModel(CyrotorAgeVerificationCust requestCyrotorAgeVerificationCust)
        {
            // Same lookup shape as SelectTalrizoEAIVCustByModel, for the age verification model.
            // The decrypted table is returned unchanged and failures reach the caller.
            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/SelectCyrotorAgeVerificationCustByModel", requestCyrotorAgeVerificationCust, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                return await Encryption.DecryptResponse<DataTable>(responseMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// This sub-routine executes the UpdateCyrotorAgeVerificationCustByModel Stored Proc.
        /// Used to record the results
        /// </summary>
        /// <param name="cyrotorAgeVerificationCust">An CyrotorAgeVerificationCust object</param>
        public static async Task<int> UpdateCyrotorAgeVerificationCustByModel(CyrotorAgeVerificationCust cyrotorAgeVerificationCust)
        {
            // Records the age verification result and returns the decrypted int. There is no try,
            // so errors reach the caller.
            using (HttpRequestMessage requestMessage = Http.GeneratePostRequestMessage(_secureWebApiUrl + "MobileApp/UpdateCyrotorAgeVerificationCustByModel", cyrotorAgeVerificationCust, ref client))
                using (HttpResponseMessage responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                return await Encryption.DecryptResponse<int>(responseMessage).ConfigureAwait(false);
        }

        #endregion
#endregion

    }
}
