/*
 * Maps names from the planet menu settings to planet menu and moon button controls, and decides
 * whether a planet appears on the main page. Both factory methods trim and lowercase the name and
 * match it against fixed names. They return null for unknown names and for names whose required
 * LoadedData setting is missing, so callers must skip nulls. Because they read LoadedData, the
 * config attributes, and for the favorites moon the locations, must be loaded first.
 */
using System;
using System.Linq;
using TemplateApp.Controls;
using TemplateApp.Controls.Moons;
using Context = Android.Content.Context;
using Resources = Android.Content.Res.Resources;
using View = Android.Views.View;

namespace TemplateApp.Utilities
{
    public static class PlanetMenuUtilities
    {
        /// <summary>
        /// Returns the associated Planet Menu class for the specified planet name, if there is one
        /// </summary>
        /// <param name="planetName">The planet's name, from the Planet Menu Settings</param>
        /// <param name="context">The context to create the planet menu in</param>
        /// <returns>A planet menu class, or null if the planet isn't associated with a class</returns>
        public static PlanetMenu LoadPlanetMenuByName(string planetName, Context context)
        {
            // A null planetName throws NullReferenceException at Trim.
            PlanetMenu planetMenu = null;

            // Matching ignores case and surrounding spaces, so " Points " selects
            // PointsPlanetMenu, and "location" and "locations" give the same class.
            switch (planetName.Trim().ToLower())
            {
                case "loyalty":
                    planetMenu = new LoyaltyPlanetMenu(context);
                    break;
                case "locations":
                case "location":
                    planetMenu = new LocationsPlanetMenu(context);
                    break;
                case "points":
                    planetMenu = new PointsPlanetMenu(context);
                    break;
                case "promotions":
                    planetMenu = new PromotionsPlanetMenu(context);
                    break;
                case "feedback":
                    planetMenu = new FeedbackPlanetMenu(context);
                    break;
                case "delivery":
                    // Planets that open a URL are built only when the URL has more than five
                    // characters; a five-character value such as "abcde" yields null and the
                    // planet is left out.
                    if (!String.IsNullOrEmpty(LoadedData.DeliveryUrl) && LoadedData.DeliveryUrl.Length > 5)
                    {
                        planetMenu = new DeliveryPlanetMenu(context);
                    }
                    break;
                case "careers":
                    if (!String.IsNullOrEmpty(LoadedData.CareersUrl) && LoadedData.CareersUrl.Length > 5)
                    {
                        planetMenu = new CareersPlanetMenu(context);
                    }
                    break;
                case "patrononthego":
                    if (!String.IsNullOrEmpty(LoadedData.POTGUrl) && LoadedData.POTGUrl.Length > 5)
                    {
                        planetMenu = new PatronOnTheGoPlanetMenu(context);
                    }
                    break;
                case "accountwebsite":
                    if (!String.IsNullOrEmpty(LoadedData.AccountWebsiteUrl) && LoadedData.AccountWebsiteUrl.Length > 5)
                    {
                        planetMenu = new AccountWebsitePlanetMenu(context);
                    }
                    break;
                case "clubs":
                    planetMenu = new ClubsPlanetMenu(context);
                    break;
                case "deli":
                    planetMenu = new DeliPlanetMenu(context);
                    break;
                case "washclub":
                    if (!String.IsNullOrEmpty(LoadedData.WashClubUrl) && LoadedData.WashClubUrl.Length > 5)
                    {
                        planetMenu = new WashClubPlanetMenu(context);
                    }
                    break;
                case "agerestricted":
                    // Needs a TobaccoPromotionBrands value of at least two characters.
                    if (!String.IsNullOrEmpty(LoadedData.TobaccoPromotionBrands) && LoadedData.TobaccoPromotionBrands.Length > 1)
                    {
                        planetMenu = new AgeRestrictedPlanetMenu(context);
                    }
                    break;
                case "externallink":
                    if (!String.IsNullOrEmpty(LoadedData.ExternalLinkUrl) && LoadedData.ExternalLinkUrl.Length > 5)
                    {
                        planetMenu = new ExternalLinkPlanetMenu(context);
                    }
                    break;
                case "couponsplanet":
                    planetMenu = new CouponsPlanetMenu(context);
                    break;
            }

            // Null for unknown names and for URL-based planets whose setting is too short.
            return planetMenu;
        }

        /// <summary>
        /// Returns the associated Moon Button for the specified moon name/code,
        /// if there is one.
        /// </summary>
        /// <param name="moonName">The moon name or code</param>
        /// <param name="pRes">The resource set for the parent activity</param>
        /// <param name="ParentView">The parent view containing the specified moons</param>
        public static MoonButton LoadMoonButtonByName(string moonName, Resources pRes, View ParentView)
        {
            // A null moonName throws NullReferenceException at Trim.
            MoonButton moonButton = null;

            switch (moonName.Trim().ToLower())
            {
                case "send feedback":
                    moonButton = new SendFeedbackMoon(pRes, ParentView);
                    break;
                // The when guard covers both spellings. With one location or none, no moon is
                // created and null is returned. A null locations list makes the guard throw
                // NullReferenceException.
                case "location favorites" or "locations favorites" when LoadedData.locations.Count > 1:
                    moonButton = new Locations_Favorites(pRes, ParentView);
                    break;
                // Several moons accept alternate names through or patterns; "redeem" and
                // "redemptions" both create Redeem, for example.
                case "location list" or "locations list":
                    moonButton = new Locations_List(pRes, ParentView);
                    break;
                case "map":
                    moonButton = new Locations_Map(pRes, ParentView);
                    break;
                case "my rewards card":
                    moonButton = new MyRewardsCard(pRes, ParentView);
                    break;
                case "notifications":
                    moonButton = new Notifications(pRes, ParentView);
                    break;
                case "profile":
                    moonButton = new Profile(pRes, ParentView);
                    break;
                case "clubs":
                    moonButton = new Clubs(pRes, ParentView);
                    break;
                case "redemptions" or "redeem":
                    moonButton = new Redeem(pRes, ParentView);
                    break;
                case "transaction history" or "transactions":
                    moonButton = new TransactionHistory(pRes, ParentView);
                    break;
                case "coupons":
                    moonButton = new Coupons(pRes, ParentView);
                    break;
                case "daily":
                    moonButton = new Daily_Deals(pRes, ParentView);
                    break;
                case "in-store":
                    moonButton = new In_Store_Promos(pRes, ParentView);
                    break;
                case "cold":
                    moonButton = new Cold(pRes, ParentView);
                    break;
                case "hot":
                    moonButton = new Hot(pRes, ParentView);
                    break;
                case "deli coupons":
                    moonButton = new Deli_Coupons(pRes, ParentView);
                    break;
                // Each coupon moon needs both its text and URL settings non-empty; otherwise no
                // case matches and null is returned.
                case "coupon moon one" when !String.IsNullOrEmpty(LoadedData.CouponMoonOneText) && !String.IsNullOrEmpty(LoadedData.CouponMoonOneUrl):
                    moonButton = new CouponMoonOne(pRes, ParentView);
                    break;
                case "coupon moon two" when !String.IsNullOrEmpty(LoadedData.CouponMoonTwoText) && !String.IsNullOrEmpty(LoadedData.CouponMoonTwoUrl):
                    moonButton = new CouponMoonTwo(pRes, ParentView);
                    break;
                case "coupon moon three" when !String.IsNullOrEmpty(LoadedData.CouponMoonThreeText) && !String.IsNullOrEmpty(LoadedData.CouponMoonThreeUrl):
                    moonButton = new CouponMoonThree(pRes, ParentView);
                    break;
            }

            // With MoonsStatic set, every created moon is unhidden at once; otherwise hidden keeps
            // whatever value the MoonButton gave it.
            if (moonButton != null && LoadedData.MoonsStatic)
            {
                moonButton.hidden = false;
            }
            return moonButton;
        }

        public static bool PlanetShowsOnMainPage(string planetName)
        {
            // Unlike the factories, this compares planetName exactly, case and spaces included,
            // with default string equality.
            return !LoadedData.excludedPlanets.Contains(planetName);
        }
    }
}
