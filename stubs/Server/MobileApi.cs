// Stand-in for the app's mobile web API (PlanetLayout/, Config/, Data/, DeviceMessaging/ and the
// image folders Images/, CRMDocuments/, LoyaltyPromoImages/).
using System.Globalization;
using TemplateApp.Models;
using System.IO.Compression;

namespace TemplateApp.Server
{
    /// <summary>
    /// The mobile web API's routes: home layout, config, deals and coupons with their views and
    /// uses, devices and their messages, reporting events, and images.
    /// </summary>
    internal static class MobileApi
    {
        static readonly byte[] BlankPng = MakeBlankPng(8, 8);

        public static void Map(WebApplication app, ServerData data)
        {
            ServerHost.Post<int>(app, data, "/PlanetLayout/GetPlanetLayoutDataByAccountId", accountId =>
                accountId != data.Account.AccountId
                    ? new List<Dictionary<string, object>>()
                    : data.PlanetLayout.Select(row => new Dictionary<string, object>
                        {
                            ["planet_name"] = row.PlanetName,
                            ["moon_name"] = row.MoonName ?? "",
                            ["exclude_from_home_flag"] = row.ExcludeFromHomeFlag ?? "N",
                            ["deleted_flag"] = row.DeletedFlag ?? "N"
                        }).ToList());

            ServerHost.Post<int>(app, data, "/Config/GetAllConfigByAccountId", accountId =>
                accountId != data.Account.AccountId
                    ? new List<Dictionary<string, object>>()
                    : data.Config.Select(pair => new Dictionary<string, object>
                    {
                        ["attribute_name"] = pair.Key,
                        ["value"] = pair.Value ?? ""
                    }).ToList());

            ServerHost.Post<int>(app, data, "/Data/GetDealsCompanyId", companyId =>
                data.Deals.Where(p => p.CompanyId == companyId).Select(p => PromotionAnswer(data, p)).ToList());

            ServerHost.Post<int>(app, data, "/Data/GetCouponsCompanyId", companyId =>
                data.Coupons.Where(p => p.CompanyId == companyId).Select(p => PromotionAnswer(data, p)).ToList());

            ServerHost.Post<int>(app, data, "/Data/GetStoreDeals", locationId =>
                data.Deals.Where(p => p.Locations.Contains(locationId)).Select(p => p.PromoId).ToList());

            ServerHost.Post<int>(app, data, "/Data/GetStoreCoupons", locationId =>
                data.Coupons.Where(p => p.Locations.Contains(locationId)).Select(p => p.PromoId).ToList());

            ServerHost.Post<PromotionInteraction>(app, data, "/Data/ViewPromotion", request =>
                RecordInteraction(data, data.Views, request, "viewed"));

            ServerHost.Post<PromotionInteraction>(app, data, "/Data/UseCoupon", request =>
                RecordInteraction(data, data.Uses, request, "used"));

            ServerHost.Post<PromotionInteraction>(app, data, "/Data/GetCouponUsageByDevice", request =>
                data.Uses
                    .Where(u => u.DeviceId == request.device_id && u.PromotionId == request.promotion_id)
                    .OrderBy(u => u.InteractionDate)
                    .Select(u => new Dictionary<string, object> { ["used_date"] = FormatDate(u.InteractionDate) })
                    .ToList());

            ServerHost.Post<DigitalDataReportingInfo>(app, data, "/Data/UpdateDigitalDataReportingInformation", request =>
            {
                data.Reports.Add(new ReportRecord
                {
                    SessionId = request.SessionId,
                    Event = request.Event,
                    RdcId = request.rdcId,
                    OdaId = request.odaId,
                    CrmAccountId = request.crmAccountId,
                    PatronPointsLoyaltyId = request.PatronPointsLoyaltyId,
                    UserLoyaltyId = request.UserLoyaltyId,
                    BrandName = request.BrandName,
                    ProgramId = request.ProgramId,
                    Channel = request.Channel,
                    CreationDateTime = request.CreationDateTime
                });
                Console.WriteLine($"[server] report: {request.Event} (session {request.SessionId}, loyalty id {request.PatronPointsLoyaltyId}, brand {request.BrandName})");
                return 1;
            });

            MapDeviceMessaging(app, data);

            foreach (string folder in new[] { "Images", "CRMDocuments", "LoyaltyPromoImages" })
            {
                // Every path under these folders answers with the same 8 by 8 white PNG, whatever
                // file is asked for and even if none exists, unlike a folder that serves real
                // files, which returns the stored file's own bytes and type and gives 404 Not
                // Found for a missing one.
                app.MapGet("/" + folder + "/{**file}", (string file) => Results.Bytes(BlankPng, "image/png"));
            }
        }

        static void MapDeviceMessaging(WebApplication app, ServerData data)
        {
            ServerHost.Post<DeviceData>(app, data, "/DeviceMessaging/RegisterDevice", request =>
            {
                if (request == null || request.AccountId != data.Account.AccountId)
                {
                    return -1;
                }
                var device = new DeviceRecord
                {
                    DeviceId = data.NextId(),
                    DeviceType = request.DeviceType,
                    InternalId = request.InternalId,
                    FcmToken = request.FCMToken,
                    RegisteredDate = DateTime.Now
                };
                data.Devices.Add(device);
                return device.DeviceId;
            });

            ServerHost.Post<DeviceData>(app, data, "/DeviceMessaging/UpdateDevice", request =>
            {
                DeviceRecord device = data.Devices.FirstOrDefault(d => d.DeviceId == request.DeviceId);
                if (device == null || request.AccountId != data.Account.AccountId)
                {
                    return 0;
                }
                device.FcmToken = request.FCMToken;
                device.DeviceType = request.DeviceType;
                return 1;
            });

            ServerHost.Post<DeviceMessagesSinceDateRequest>(app, data, "/DeviceMessaging/RegisterForInstallMessages", request =>
            {
                DeviceRecord device = data.Devices.FirstOrDefault(d => d.DeviceId == request.DeviceId);
                if (device == null)
                {
                    return 0;
                }
                if (!device.InstallTopics.Contains(request.Topic ?? ""))
                {
                    device.InstallTopics.Add(request.Topic ?? "");
                }
                return 1;
            });

            ServerHost.Post<DeviceMessagesSinceDateRequest>(app, data, "/DeviceMessaging/GetDeviceMessagesSinceDate", request =>
                data.Messages
                    .Where(m => m.SentDate >= request.LastCheckDate)
                    .OrderBy(m => m.SentDate)
                    .Select(m => new Dictionary<string, object>
                    {
                        ["notification_id"] = m.NotificationId,
                        ["title"] = m.Title ?? "",
                        ["body"] = m.Body ?? "",
                        ["image_file_name"] = m.ImageFileName ?? "",
                        ["promotion_id"] = m.PromotionId,
                        ["sent_date"] = FormatDate(m.SentDate)
                    }).ToList());

            ServerHost.Post<DeviceLoyaltyMember>(app, data, "/DeviceMessaging/InsertDeviceLoyaltyMember", request =>
            {
                DeviceMemberRecord link = data.DeviceMembers.FirstOrDefault(l => l.DeviceId == request.DeviceId && l.LoyaltyNumber == request.LoyaltyNumber);
                if (link == null)
                {
                    link = new DeviceMemberRecord { DeviceLoyaltyMemberId = data.NextId(), DeviceId = request.DeviceId, LoyaltyNumber = request.LoyaltyNumber };
                    data.DeviceMembers.Add(link);
                }
                link.SignInDate = request.SignInDate;
                link.Active = true;
                return link.DeviceLoyaltyMemberId;
            });

            ServerHost.Post<DeviceLoyaltyMember>(app, data, "/DeviceMessaging/SignInDeviceLoyaltyMember", request =>
            {
                var links = data.DeviceMembers.Where(l => l.DeviceId == request.DeviceId && l.LoyaltyNumber == request.LoyaltyNumber).ToList();
                foreach (DeviceMemberRecord link in links)
                {
                    link.SignInDate = request.SignInDate;
                    link.Active = true;
                }
                return links.Count;
            });

            ServerHost.Post<DeviceLoyaltyMember>(app, data, "/DeviceMessaging/SignOutDeviceLoyaltyMember", request =>
            {
                var links = data.DeviceMembers.Where(l => l.DeviceId == request.DeviceId && l.LoyaltyNumber == request.LoyaltyNumber && l.Active).ToList();
                foreach (DeviceMemberRecord link in links)
                {
                    link.Active = false;
                }
                return links.Count;
            });
        }

        static object PromotionAnswer(ServerData data, PromotionRecord p)
        {
            return new
            {
                p.PromoId,
                p.CompanyId,
                PromotionLocations = string.Join(",", p.Locations),
                p.PromotionName,
                p.PromoTitle,
                p.SubTitle,
                p.ImageFileName,
                p.PromoTerms,
                p.PromotionTypeId,
                p.PromotionTypeDescription,
                p.CouponTypeXID,
                p.CouponDescription,
                p.MaxUsage,
                p.ResetsDaily,
                p.TimeoutMinutes,
                p.PLUCode,
                p.ModifiedDateTime,
                p.StartDateTime,
                p.EndDateTime,
                p.TagName,
                p.Active,
                LocationsCount = p.Locations.Count,
                ViewedCount = data.Views.Count(v => v.PromotionId == p.PromoId),
                UsedCount = data.Uses.Count(u => u.PromotionId == p.PromoId),
                p.PointCost
            };
        }

        static object RecordInteraction(ServerData data, List<InteractionRecord> list, PromotionInteraction request, string what)
        {
            if (!data.Deals.Concat(data.Coupons).Any(p => p.PromoId == request.promotion_id))
            {
                return -1;
            }
            list.Add(new InteractionRecord
            {
                DeviceId = request.device_id,
                PromotionId = request.promotion_id,
                AccountId = request.account_id,
                InteractionDate = request.interaction_date == default ? DateTime.Now : request.interaction_date
            });
            Console.WriteLine($"[server] promotion {request.promotion_id} {what} by device {request.device_id}");
            return list.Count(i => i.PromotionId == request.promotion_id);
        }

        /// <summary>
        /// Dates in table answers: ISO text to the second, which the app's DataTable reader turns
        /// into DateTime values.
        /// </summary>
        internal static string FormatDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A white PNG of the given size, written by hand (signature, IHDR, IDAT, IEND).
        /// </summary>
        static byte[] MakeBlankPng(int width, int height)
        {
            byte[] raw = new byte[height * (1 + width * 3)];
            for (int y = 0; y < height; y++)
            {
                int row = y * (1 + width * 3);
                raw[row] = 0;
                for (int i = 1; i <= width * 3; i++)
                {
                    raw[row + i] = 0xFF;
                }
            }
            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true))
                {
                    zlib.Write(raw, 0, raw.Length);
                }
                compressed = buffer.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
                byte[] header = new byte[13];
                WriteBigEndian(header, 0, (uint)width);
                WriteBigEndian(header, 4, (uint)height);
                header[8] = 8;
                header[9] = 2;
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void WriteChunk(Stream png, string type, byte[] body)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)body.Length);
            png.Write(length);
            byte[] typeAndBody = System.Text.Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
            png.Write(typeAndBody);
            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(typeAndBody));
            png.Write(crc);
        }

        static void WriteBigEndian(byte[] target, int offset, uint value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
