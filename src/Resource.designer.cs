#pragma warning disable 1591

namespace TemplateApp {
	
	
	/// <summary>Helper class used to fetch constant values</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.0.73")]
	public partial class Resource {
		static Resource() {
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Array {
			
			// aapt resource value: 0x7F050000
			public const int age_verify_secondary_options = 2131034112;
			
			static Array() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7F020000
			public const int account_website = 2130837504;
			
			// aapt resource value: 0x7F020001
			public const int account_website_selected = 2130837505;
			
			// aapt resource value: 0x7F020002
			public const int age_restricted = 2130837506;
			
			// aapt resource value: 0x7F020003
			public const int age_restricted_selected = 2130837507;
			
			// aapt resource value: 0x7F020004
			public const int ageverified_active = 2130837508;
			
			// aapt resource value: 0x7F020005
			public const int ageverified_inactive = 2130837509;
			
			// aapt resource value: 0x7F020006
			public const int blackandmild_active = 2130837510;
			
			// aapt resource value: 0x7F020007
			public const int blackandmild_inactive = 2130837511;
			
			// aapt resource value: 0x7F020008
			public const int careers = 2130837512;
			
			// aapt resource value: 0x7F020009
			public const int careers_selected = 2130837513;
			
			// aapt resource value: 0x7F02000A
			public const int clubs = 2130837514;
			
			// aapt resource value: 0x7F02000B
			public const int clubs_selected = 2130837515;
			
			// aapt resource value: 0x7F02000C
			public const int congratsbanner = 2130837516;
			
			// aapt resource value: 0x7F02000D
			public const int copenhagen_active = 2130837517;
			
			// aapt resource value: 0x7F02000E
			public const int copenhagen_inactive = 2130837518;
			
			// aapt resource value: 0x7F02000F
			public const int coupons = 2130837519;
			
			// aapt resource value: 0x7F020010
			public const int coupons_selected = 2130837520;
			
			// aapt resource value: 0x7F020011
			public const int cyrotor_promos_active = 2130837521;
			
			// aapt resource value: 0x7F020012
			public const int cyrotor_promos_inactive = 2130837522;
			
			// aapt resource value: 0x7F020013
			public const int deli = 2130837523;
			
			// aapt resource value: 0x7F020014
			public const int deli_selected = 2130837524;
			
			// aapt resource value: 0x7F020015
			public const int delivery = 2130837525;
			
			// aapt resource value: 0x7F020016
			public const int delivery_selected = 2130837526;
			
			// aapt resource value: 0x7F020017
			public const int external_link = 2130837527;
			
			// aapt resource value: 0x7F020018
			public const int external_link_selected = 2130837528;
			
			// aapt resource value: 0x7F020019
			public const int favorite_icon_off = 2130837529;
			
			// aapt resource value: 0x7F02001A
			public const int favorite_icon_on = 2130837530;
			
			// aapt resource value: 0x7F02001B
			public const int feedback = 2130837531;
			
			// aapt resource value: 0x7F02001C
			public const int feedback_selected = 2130837532;
			
			// aapt resource value: 0x7F02001D
			public const int LeftPanel = 2130837533;
			
			// aapt resource value: 0x7F02001E
			public const int listoption = 2130837534;
			
			// aapt resource value: 0x7F02001F
			public const int lm_active = 2130837535;
			
			// aapt resource value: 0x7F020020
			public const int lm_inactive = 2130837536;
			
			// aapt resource value: 0x7F020021
			public const int locations = 2130837537;
			
			// aapt resource value: 0x7F020022
			public const int locations_selected = 2130837538;
			
			// aapt resource value: 0x7F020023
			public const int loyalty = 2130837539;
			
			// aapt resource value: 0x7F020024
			public const int loyalty_selected = 2130837540;
			
			// aapt resource value: 0x7F020025
			public const int marlboro_active = 2130837541;
			
			// aapt resource value: 0x7F020026
			public const int marlboro_inactive = 2130837542;
			
			// aapt resource value: 0x7F020027
			public const int message_icon = 2130837543;
			
			// aapt resource value: 0x7F020028
			public const int message_icon_unread = 2130837544;
			
			// aapt resource value: 0x7F020029
			public const int nearme_brand_logo = 2130837545;
			
			// aapt resource value: 0x7F02002A
			public const int nearme_details = 2130837546;
			
			// aapt resource value: 0x7F02002B
			public const int nearme_favorites = 2130837547;
			
			// aapt resource value: 0x7F02002C
			public const int nearme_map = 2130837548;
			
			// aapt resource value: 0x7F02002D
			public const int no_image_icon_6 = 2130837549;
			
			// aapt resource value: 0x7F02002E
			public const int offre_1 = 2130837550;
			
			// aapt resource value: 0x7F02002F
			public const int patron_button = 2130837551;
			
			// aapt resource value: 0x7F020030
			public const int patron_on_the_go = 2130837552;
			
			// aapt resource value: 0x7F020031
			public const int patron_on_the_go_selected = 2130837553;
			
			// aapt resource value: 0x7F020032
			public const int points = 2130837554;
			
			// aapt resource value: 0x7F020033
			public const int points_selected = 2130837555;
			
			// aapt resource value: 0x7F020034
			public const int promotions = 2130837556;
			
			// aapt resource value: 0x7F020035
			public const int promotions_selected = 2130837557;
			
			// aapt resource value: 0x7F020036
			public const int RightPanel = 2130837558;
			
			// aapt resource value: 0x7F020037
			public const int skoal_active = 2130837559;
			
			// aapt resource value: 0x7F020038
			public const int skoal_inactive = 2130837560;
			
			// aapt resource value: 0x7F020039
			public const int talrizo_promos_active = 2130837561;
			
			// aapt resource value: 0x7F02003A
			public const int talrizo_promos_inactive = 2130837562;
			
			// aapt resource value: 0x7F02003B
			public const int wash_club = 2130837563;
			
			// aapt resource value: 0x7F02003C
			public const int wash_club_selected = 2130837564;
			
			static Drawable() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7F08013E
			public const int AboutSettings = 2131231038;
			
			// aapt resource value: 0x7F08009F
			public const int acceptButton = 2131230879;
			
			// aapt resource value: 0x7F080004
			public const int activity_about_version = 2131230724;
			
			// aapt resource value: 0x7F0800A0
			public const int AgeVerifyProgressBar = 2131230880;
			
			// aapt resource value: 0x7F080024
			public const int announcement_text = 2131230756;
			
			// aapt resource value: 0x7F080005
			public const int app_title_bar = 2131230725;
			
			// aapt resource value: 0x7F080041
			public const int birthdayList = 2131230785;
			
			// aapt resource value: 0x7F08007B
			public const int bottom_navigation = 2131230843;
			
			// aapt resource value: 0x7F080006
			public const int brandButtonLayout = 2131230726;
			
			// aapt resource value: 0x7F0800BD
			public const int Btn_Confirm_Button = 2131230909;
			
			// aapt resource value: 0x7F08002F
			public const int btn_delete = 2131230767;
			
			// aapt resource value: 0x7F080039
			public const int btn_go = 2131230777;
			
			// aapt resource value: 0x7F08003B
			public const int btn_reg_go = 2131230779;
			
			// aapt resource value: 0x7F08002E
			public const int btn_signOut = 2131230766;
			
			// aapt resource value: 0x7F080063
			public const int btnAgeVerifyCancel = 2131230819;
			
			// aapt resource value: 0x7F080062
			public const int btnAgeVerifyClear = 2131230818;
			
			// aapt resource value: 0x7F080061
			public const int btnAgeVerifySubmit = 2131230817;
			
			// aapt resource value: 0x7F080079
			public const int btnAgeVerifyTwoCancel = 2131230841;
			
			// aapt resource value: 0x7F080078
			public const int btnAgeVerifyTwoClear = 2131230840;
			
			// aapt resource value: 0x7F080077
			public const int btnAgeVerifyTwoSubmit = 2131230839;
			
			// aapt resource value: 0x7F08001E
			public const int btnSubmit = 2131230750;
			
			// aapt resource value: 0x7F080014
			public const int btnUpdateProfile = 2131230740;
			
			// aapt resource value: 0x7F08008C
			public const int button_clicked = 2131230860;
			
			// aapt resource value: 0x7F080026
			public const int button_layout = 2131230758;
			
			// aapt resource value: 0x7F08008D
			public const int button_skip = 2131230861;
			
			// aapt resource value: 0x7F0800B1
			public const int ButtonAgeVerifyCancel = 2131230897;
			
			// aapt resource value: 0x7F0800B0
			public const int ButtonAgeVerifyClear = 2131230896;
			
			// aapt resource value: 0x7F0800AF
			public const int ButtonAgeVerifySubmit = 2131230895;
			
			// aapt resource value: 0x7F080138
			public const int cancelBtn = 2131231032;
			
			// aapt resource value: 0x7F080088
			public const int cbxAlcohol = 2131230856;
			
			// aapt resource value: 0x7F080083
			public const int cbxCigarettes = 2131230851;
			
			// aapt resource value: 0x7F080084
			public const int cbxCigars = 2131230852;
			
			// aapt resource value: 0x7F080081
			public const int cbxConsent = 2131230849;
			
			// aapt resource value: 0x7F080085
			public const int cbxDip = 2131230853;
			
			// aapt resource value: 0x7F080089
			public const int cbxLottery = 2131230857;
			
			// aapt resource value: 0x7F080087
			public const int cbxOral = 2131230855;
			
			// aapt resource value: 0x7F080086
			public const int cbxSnus = 2131230854;
			
			// aapt resource value: 0x7F080082
			public const int cbxTobacco = 2131230850;
			
			// aapt resource value: 0x7F080037
			public const int chk_save_card = 2131230775;
			
			// aapt resource value: 0x7F080045
			public const int cityStateZipLayout = 2131230789;
			
			// aapt resource value: 0x7F08009E
			public const int confirmButton = 2131230878;
			
			// aapt resource value: 0x7F080080
			public const int consent_parent = 2131230848;
			
			// aapt resource value: 0x7F0800E5
			public const int contentBody = 2131230949;
			
			// aapt resource value: 0x7F080091
			public const int Coupon_BarcodeImage = 2131230865;
			
			// aapt resource value: 0x7F080090
			public const int Coupon_BarcodeLayout = 2131230864;
			
			// aapt resource value: 0x7F080092
			public const int Coupon_BarcodeText = 2131230866;
			
			// aapt resource value: 0x7F08008F
			public const int Coupon_PresentTitle = 2131230863;
			
			// aapt resource value: 0x7F080094
			public const int Coupon_TimerText = 2131230868;
			
			// aapt resource value: 0x7F080093
			public const int Coupon_UseTitle = 2131230867;
			
			// aapt resource value: 0x7F080095
			public const int couponImage = 2131230869;
			
			// aapt resource value: 0x7F0800B6
			public const int coupons = 2131230902;
			
			// aapt resource value: 0x7F08009C
			public const int couponSubTitle = 2131230876;
			
			// aapt resource value: 0x7F080096
			public const int couponTitle = 2131230870;
			
			// aapt resource value: 0x7F0800EE
			public const int couponUnavailMessageTV = 2131230958;
			
			// aapt resource value: 0x7F080115
			public const int DatePickerDialog_Button_Done = 2131230997;
			
			// aapt resource value: 0x7F080114
			public const int DatePickerDialog_DatePicker = 2131230996;
			
			// aapt resource value: 0x7F0800B5
			public const int deals = 2131230901;
			
			// aapt resource value: 0x7F0800B4
			public const int dealsIndicator = 2131230900;
			
			// aapt resource value: 0x7F0800E3
			public const int deliColdTV = 2131230947;
			
			// aapt resource value: 0x7F0800DC
			public const int deliCouponExpireCTA = 2131230940;
			
			// aapt resource value: 0x7F0800D9
			public const int deliCouponImage = 2131230937;
			
			// aapt resource value: 0x7F0800E4
			public const int deliCouponsTV = 2131230948;
			
			// aapt resource value: 0x7F0800DB
			public const int deliCouponSubtitle = 2131230939;
			
			// aapt resource value: 0x7F0800DA
			public const int deliCouponTitle = 2131230938;
			
			// aapt resource value: 0x7F0800EA
			public const int deliCouponWarningImage = 2131230954;
			
			// aapt resource value: 0x7F0800ED
			public const int deliCouponWarningMessage = 2131230957;
			
			// aapt resource value: 0x7F0800EC
			public const int deliCouponWarningSubtitle = 2131230956;
			
			// aapt resource value: 0x7F0800EB
			public const int deliCouponWarningTitle = 2131230955;
			
			// aapt resource value: 0x7F0800E0
			public const int deliExpireCTA = 2131230944;
			
			// aapt resource value: 0x7F0800DD
			public const int deliHotImage = 2131230941;
			
			// aapt resource value: 0x7F0800DF
			public const int deliHotSubtitle = 2131230943;
			
			// aapt resource value: 0x7F0800DE
			public const int deliHotTitle = 2131230942;
			
			// aapt resource value: 0x7F0800E2
			public const int deliHotTV = 2131230946;
			
			// aapt resource value: 0x7F0800E6
			public const int deliWarningImage = 2131230950;
			
			// aapt resource value: 0x7F0800E9
			public const int deliWarningMessage = 2131230953;
			
			// aapt resource value: 0x7F0800E8
			public const int deliWarningSubtitle = 2131230952;
			
			// aapt resource value: 0x7F0800E7
			public const int deliWarningTitle = 2131230951;
			
			// aapt resource value: 0x7F08009D
			public const int descriptionTextView = 2131230877;
			
			// aapt resource value: 0x7F0800BB
			public const int dial_confirmation_call_button = 2131230907;
			
			// aapt resource value: 0x7F0800BC
			public const int dial_confirmation_dismiss_button = 2131230908;
			
			// aapt resource value: 0x7F0800BA
			public const int dial_confirmation_phone_text = 2131230906;
			
			// aapt resource value: 0x7F080053
			public const int eaiv_image_blackandmild = 2131230803;
			
			// aapt resource value: 0x7F080051
			public const int eaiv_image_copenhagen = 2131230801;
			
			// aapt resource value: 0x7F080050
			public const int eaiv_image_copeskoalred = 2131230800;
			
			// aapt resource value: 0x7F08004C
			public const int eaiv_image_linear_layout = 2131230796;
			
			// aapt resource value: 0x7F08004E
			public const int eaiv_image_lm = 2131230798;
			
			// aapt resource value: 0x7F08004F
			public const int eaiv_image_lm2 = 2131230799;
			
			// aapt resource value: 0x7F08004D
			public const int eaiv_image_marlboro = 2131230797;
			
			// aapt resource value: 0x7F080052
			public const int eaiv_image_skoaldryblack = 2131230802;
			
			// aapt resource value: 0x7F0800A5
			public const int EditTextAgeVerifyAddress = 2131230885;
			
			// aapt resource value: 0x7F0800A6
			public const int EditTextAgeVerifyCity = 2131230886;
			
			// aapt resource value: 0x7F0800AA
			public const int EditTextAgeVerifyDateOfBirth = 2131230890;
			
			// aapt resource value: 0x7F0800AB
			public const int EditTextAgeVerifyEmail = 2131230891;
			
			// aapt resource value: 0x7F0800A3
			public const int EditTextAgeVerifyFirstName = 2131230883;
			
			// aapt resource value: 0x7F0800AC
			public const int EditTextAgeVerifyLast4Ssn = 2131230892;
			
			// aapt resource value: 0x7F0800A4
			public const int EditTextAgeVerifyLastName = 2131230884;
			
			// aapt resource value: 0x7F0800A9
			public const int EditTextAgeVerifyPhone = 2131230889;
			
			// aapt resource value: 0x7F0800A7
			public const int EditTextAgeVerifyState = 2131230887;
			
			// aapt resource value: 0x7F0800A8
			public const int EditTextAgeVerifyZipCode = 2131230888;
			
			// aapt resource value: 0x7F08008A
			public const int error_text = 2131230858;
			
			// aapt resource value: 0x7F080099
			public const int errorMessage = 2131230873;
			
			// aapt resource value: 0x7F080110
			public const int errorQuizTextView = 2131230992;
			
			// aapt resource value: 0x7F080058
			public const int etAgeVerifyAddress = 2131230808;
			
			// aapt resource value: 0x7F08006D
			public const int etAgeVerifyAddress1 = 2131230829;
			
			// aapt resource value: 0x7F08006E
			public const int etAgeVerifyAddress1City = 2131230830;
			
			// aapt resource value: 0x7F08006F
			public const int etAgeVerifyAddress1State = 2131230831;
			
			// aapt resource value: 0x7F080070
			public const int etAgeVerifyAddress1Zipcode = 2131230832;
			
			// aapt resource value: 0x7F080071
			public const int etAgeVerifyAddress2 = 2131230833;
			
			// aapt resource value: 0x7F080072
			public const int etAgeVerifyAddress2City = 2131230834;
			
			// aapt resource value: 0x7F080073
			public const int etAgeVerifyAddress2State = 2131230835;
			
			// aapt resource value: 0x7F080074
			public const int etAgeVerifyAddress2Zipcode = 2131230836;
			
			// aapt resource value: 0x7F08005D
			public const int etAgeVerifyBirthDate = 2131230813;
			
			// aapt resource value: 0x7F080059
			public const int etAgeVerifyCity = 2131230809;
			
			// aapt resource value: 0x7F08005E
			public const int etAgeVerifyEmail = 2131230814;
			
			// aapt resource value: 0x7F080056
			public const int etAgeVerifyFirstName = 2131230806;
			
			// aapt resource value: 0x7F080057
			public const int etAgeVerifyLastName = 2131230807;
			
			// aapt resource value: 0x7F08005C
			public const int etAgeVerifyPhone = 2131230812;
			
			// aapt resource value: 0x7F08006B
			public const int etAgeVerifySsn4 = 2131230827;
			
			// aapt resource value: 0x7F08005A
			public const int etAgeVerifyState = 2131230810;
			
			// aapt resource value: 0x7F08005B
			public const int etAgeVerifyZipCode = 2131230811;
			
			// aapt resource value: 0x7F080097
			public const int expirationTextView = 2131230871;
			
			// aapt resource value: 0x7F080015
			public const int feedbackActivitySimpleBackgroundLayout = 2131230741;
			
			// aapt resource value: 0x7F080022
			public const int header_color = 2131230754;
			
			// aapt resource value: 0x7F080003
			public const int header_refresh_button = 2131230723;
			
			// aapt resource value: 0x7F080002
			public const int header_title = 2131230722;
			
			// aapt resource value: 0x7F080001
			public const int header_up_button = 2131230721;
			
			// aapt resource value: 0x7F080017
			public const int headerImageBar = 2131230743;
			
			// aapt resource value: 0x7F0800FB
			public const int identityQuestionOneTextTextView = 2131230971;
			
			// aapt resource value: 0x7F080109
			public const int identityQuestionThreeTextTextView = 2131230985;
			
			// aapt resource value: 0x7F080102
			public const int identityQuestionTwoTextTextView = 2131230978;
			
			// aapt resource value: 0x7F0800F9
			public const int identityQuizLL = 2131230969;
			
			// aapt resource value: 0x7F0800FA
			public const int identityQuizSpinner = 2131230970;
			
			// aapt resource value: 0x7F08002A
			public const int img_car_wash_card = 2131230762;
			
			// aapt resource value: 0x7F0800F1
			public const int imgPromo = 2131230961;
			
			// aapt resource value: 0x7F0800B2
			public const int imgView = 2131230898;
			
			// aapt resource value: 0x7F0800B9
			public const int innerScroll = 2131230905;
			
			// aapt resource value: 0x7F080020
			public const int ivBtnDrawerMenu = 2131230752;
			
			// aapt resource value: 0x7F080028
			public const int layout2 = 2131230760;
			
			// aapt resource value: 0x7F08007F
			public const int layoutClubsList = 2131230847;
			
			// aapt resource value: 0x7F080038
			public const int lbl_error_start = 2131230776;
			
			// aapt resource value: 0x7F080035
			public const int lbl_last_name = 2131230773;
			
			// aapt resource value: 0x7F08003A
			public const int lbl_register = 2131230778;
			
			// aapt resource value: 0x7F080033
			public const int lbl_rewards_sign_in_message = 2131230771;
			
			// aapt resource value: 0x7F0800BE
			public const int left_drawer_item = 2131230910;
			
			// aapt resource value: 0x7F08001F
			public const int left_drawer_layout = 2131230751;
			
			// aapt resource value: 0x7F080029
			public const int left_navigation_drawer = 2131230761;
			
			// aapt resource value: 0x7F0800B8
			public const int leftIndicator = 2131230904;
			
			// aapt resource value: 0x7F08006C
			public const int liAgeVerifyAddress1ManualEntryBox = 2131230828;
			
			// aapt resource value: 0x7F080055
			public const int liAgeVerifyPageOneFormBox = 2131230805;
			
			// aapt resource value: 0x7F0800A2
			public const int LinearLayoutAgeVerifyForm = 2131230882;
			
			// aapt resource value: 0x7F08000F
			public const int llAddressRow = 2131230735;
			
			// aapt resource value: 0x7F08000B
			public const int llBirthRow = 2131230731;
			
			// aapt resource value: 0x7F080068
			public const int llSpinner = 2131230824;
			
			// aapt resource value: 0x7F08006A
			public const int llSsn4Box = 2131230826;
			
			// aapt resource value: 0x7F0800F8
			public const int logoText = 2131230968;
			
			// aapt resource value: 0x7F0800C2
			public const int messageDate = 2131230914;
			
			// aapt resource value: 0x7F0800C0
			public const int messageIconImageView = 2131230912;
			
			// aapt resource value: 0x7F0800C1
			public const int messageText = 2131230913;
			
			// aapt resource value: 0x7F0800E1
			public const int navigationBar = 2131230945;
			
			// aapt resource value: 0x7F0800D3
			public const int near_me_details_address = 2131230931;
			
			// aapt resource value: 0x7F0800D8
			public const int near_me_details_close = 2131230936;
			
			// aapt resource value: 0x7F0800D5
			public const int near_me_details_features = 2131230933;
			
			// aapt resource value: 0x7F0800D2
			public const int near_me_details_image = 2131230930;
			
			// aapt resource value: 0x7F0800D4
			public const int near_me_details_phone = 2131230932;
			
			// aapt resource value: 0x7F0800D7
			public const int near_me_details_services = 2131230935;
			
			// aapt resource value: 0x7F0800D6
			public const int near_me_details_specials = 2131230934;
			
			// aapt resource value: 0x7F0800CF
			public const int near_me_entry_address = 2131230927;
			
			// aapt resource value: 0x7F0800D0
			public const int near_me_entry_image_favorite = 2131230928;
			
			// aapt resource value: 0x7F0800CD
			public const int near_me_entry_image_store = 2131230925;
			
			// aapt resource value: 0x7F0800CE
			public const int near_me_entry_name = 2131230926;
			
			// aapt resource value: 0x7F0800CC
			public const int near_me_lay_store_list_contents_two = 2131230924;
			
			// aapt resource value: 0x7F0800C4
			public const int nearme_btn_details = 2131230916;
			
			// aapt resource value: 0x7F0800C9
			public const int nearme_btn_favorite = 2131230921;
			
			// aapt resource value: 0x7F0800C6
			public const int nearme_btn_map = 2131230918;
			
			// aapt resource value: 0x7F0800C7
			public const int nearme_img_body_image = 2131230919;
			
			// aapt resource value: 0x7F0800C5
			public const int nearme_img_tab_details = 2131230917;
			
			// aapt resource value: 0x7F0800CA
			public const int nearme_img_tab_favorites = 2131230922;
			
			// aapt resource value: 0x7F0800C3
			public const int nearme_lay_buttonlayout = 2131230915;
			
			// aapt resource value: 0x7F0800CB
			public const int nearme_lay_contentlayout = 2131230923;
			
			// aapt resource value: 0x7F0800C8
			public const int nearme_post_buttonlayout = 2131230920;
			
			// aapt resource value: 0x7F0800D1
			public const int nearme_post_storename = 2131230929;
			
			// aapt resource value: 0x7F080030
			public const int Notifications_EmptyText = 2131230768;
			
			// aapt resource value: 0x7F080031
			public const int Notifications_List = 2131230769;
			
			// aapt resource value: 0x7F08013C
			public const int NotificationSettings = 2131231036;
			
			// aapt resource value: 0x7F08013D
			public const int NotificationStatus = 2131231037;
			
			// aapt resource value: 0x7F080000
			public const int parentLayout = 2131230720;
			
			// aapt resource value: 0x7F08008E
			public const int Planet_PromoTitle = 2131230862;
			
			// aapt resource value: 0x7F080027
			public const int poweredByPatronPoints = 2131230759;
			
			// aapt resource value: 0x7F0800F0
			public const int PrivacyPolicy_WebView = 2131230960;
			
			// aapt resource value: 0x7F080111
			public const int processingQuizSpinner = 2131230993;
			
			// aapt resource value: 0x7F08007C
			public const int progressClubImage = 2131230844;
			
			// aapt resource value: 0x7F0800F3
			public const int progressPromoPercent = 2131230963;
			
			// aapt resource value: 0x7F0800B7
			public const int promos = 2131230903;
			
			// aapt resource value: 0x7F08002B
			public const int QrCode = 2131230763;
			
			// aapt resource value: 0x7F0800FD
			public const int quizQuestionSet1RadioButton1 = 2131230973;
			
			// aapt resource value: 0x7F0800FE
			public const int quizQuestionSet1RadioButton2 = 2131230974;
			
			// aapt resource value: 0x7F0800FF
			public const int quizQuestionSet1RadioButton3 = 2131230975;
			
			// aapt resource value: 0x7F080100
			public const int quizQuestionSet1RadioButton4 = 2131230976;
			
			// aapt resource value: 0x7F080101
			public const int quizQuestionSet1RadioButton5 = 2131230977;
			
			// aapt resource value: 0x7F0800FC
			public const int quizQuestionSet1RadioGroup = 2131230972;
			
			// aapt resource value: 0x7F080104
			public const int quizQuestionSet2RadioButton1 = 2131230980;
			
			// aapt resource value: 0x7F080105
			public const int quizQuestionSet2RadioButton2 = 2131230981;
			
			// aapt resource value: 0x7F080106
			public const int quizQuestionSet2RadioButton3 = 2131230982;
			
			// aapt resource value: 0x7F080107
			public const int quizQuestionSet2RadioButton4 = 2131230983;
			
			// aapt resource value: 0x7F080108
			public const int quizQuestionSet2RadioButton5 = 2131230984;
			
			// aapt resource value: 0x7F080103
			public const int quizQuestionSet2RadioGroup = 2131230979;
			
			// aapt resource value: 0x7F08010B
			public const int quizQuestionSet3RadioButton1 = 2131230987;
			
			// aapt resource value: 0x7F08010C
			public const int quizQuestionSet3RadioButton2 = 2131230988;
			
			// aapt resource value: 0x7F08010D
			public const int quizQuestionSet3RadioButton3 = 2131230989;
			
			// aapt resource value: 0x7F08010E
			public const int quizQuestionSet3RadioButton4 = 2131230990;
			
			// aapt resource value: 0x7F08010F
			public const int quizQuestionSet3RadioButton5 = 2131230991;
			
			// aapt resource value: 0x7F08010A
			public const int quizQuestionSet3RadioGroup = 2131230986;
			
			// aapt resource value: 0x7F080044
			public const int RegAddr1 = 2131230788;
			
			// aapt resource value: 0x7F080043
			public const int RegBirthDay = 2131230787;
			
			// aapt resource value: 0x7F080042
			public const int RegBirthMonth = 2131230786;
			
			// aapt resource value: 0x7F08003D
			public const int RegCardNum = 2131230781;
			
			// aapt resource value: 0x7F080046
			public const int RegCity = 2131230790;
			
			// aapt resource value: 0x7F08003E
			public const int RegEmail = 2131230782;
			
			// aapt resource value: 0x7F08003F
			public const int RegFirstName = 2131230783;
			
			// aapt resource value: 0x7F080040
			public const int RegLastName = 2131230784;
			
			// aapt resource value: 0x7F080049
			public const int RegPhone = 2131230793;
			
			// aapt resource value: 0x7F080047
			public const int RegState = 2131230791;
			
			// aapt resource value: 0x7F08004A
			public const int RegSubmitButton = 2131230794;
			
			// aapt resource value: 0x7F080048
			public const int RegZip = 2131230792;
			
			// aapt resource value: 0x7F08009B
			public const int rowImage = 2131230875;
			
			// aapt resource value: 0x7F080025
			public const int scroll_view = 2131230757;
			
			// aapt resource value: 0x7F0800A1
			public const int ScrollViewCyrotorAgeVerifyForm = 2131230881;
			
			// aapt resource value: 0x7F080007
			public const int signupRequiredText = 2131230727;
			
			// aapt resource value: 0x7F080021
			public const int simple_background = 2131230753;
			
			// aapt resource value: 0x7F080139
			public const int SimpleBackground = 2131231033;
			
			// aapt resource value: 0x7F08013A
			public const int SimpleBackgroundHeader = 2131231034;
			
			// aapt resource value: 0x7F08013B
			public const int SimpleBackgroundMain = 2131231035;
			
			// aapt resource value: 0x7F080113
			public const int skipQuizButton = 2131230995;
			
			// aapt resource value: 0x7F080069
			public const int spinner = 2131230825;
			
			// aapt resource value: 0x7F080125
			public const int StoreFeatures_FoodLabel = 2131231013;
			
			// aapt resource value: 0x7F080126
			public const int StoreFeatures_FoodLayout = 2131231014;
			
			// aapt resource value: 0x7F08011B
			public const int StoreFeatures_FuelGradesLabel = 2131231003;
			
			// aapt resource value: 0x7F08011C
			public const int StoreFeatures_FuelGradesLayout = 2131231004;
			
			// aapt resource value: 0x7F08011E
			public const int StoreFeatures_GameMembershipAvailableLayout = 2131231006;
			
			// aapt resource value: 0x7F080119
			public const int StoreFeatures_HoursOfOperationLabel = 2131231001;
			
			// aapt resource value: 0x7F08011A
			public const int StoreFeatures_HoursOfOperationLayout = 2131231002;
			
			// aapt resource value: 0x7F080121
			public const int StoreFeatures_PaymentMethodsLabel = 2131231009;
			
			// aapt resource value: 0x7F080122
			public const int StoreFeatures_PaymentMethodsLayout = 2131231010;
			
			// aapt resource value: 0x7F080117
			public const int StoreFeatures_PhoneLabel = 2131230999;
			
			// aapt resource value: 0x7F080118
			public const int StoreFeatures_PhoneLayout = 2131231000;
			
			// aapt resource value: 0x7F080123
			public const int StoreFeatures_RestaurantsLabel = 2131231011;
			
			// aapt resource value: 0x7F080124
			public const int StoreFeatures_RestaurantsLayout = 2131231012;
			
			// aapt resource value: 0x7F08011D
			public const int StoreFeatures_SportsTeamsAvailableLabel = 2131231005;
			
			// aapt resource value: 0x7F08011F
			public const int StoreFeatures_StoreAmenitiesLabel = 2131231007;
			
			// aapt resource value: 0x7F080120
			public const int StoreFeatures_StoreAmenitiesLayout = 2131231008;
			
			// aapt resource value: 0x7F080116
			public const int StoreFeatures_StoreName = 2131230998;
			
			// aapt resource value: 0x7F08004B
			public const int subactivity_login_signin_section = 2131230795;
			
			// aapt resource value: 0x7F080112
			public const int submitQuizButton = 2131230994;
			
			// aapt resource value: 0x7F080054
			public const int svAgeVerifyPageOne = 2131230804;
			
			// aapt resource value: 0x7F080064
			public const int svAgeVerifyPageTwo = 2131230820;
			
			// aapt resource value: 0x7F0800F7
			public const int swipeListRowSubtitle = 2131230967;
			
			// aapt resource value: 0x7F0800F6
			public const int swipeListRowTitle = 2131230966;
			
			// aapt resource value: 0x7F0800F5
			public const int swipImg = 2131230965;
			
			// aapt resource value: 0x7F080098
			public const int terms = 2131230872;
			
			// aapt resource value: 0x7F08013F
			public const int TermsSettings = 2131231039;
			
			// aapt resource value: 0x7F0800BF
			public const int TextView = 2131230911;
			
			// aapt resource value: 0x7F08003C
			public const int textView2 = 2131230780;
			
			// aapt resource value: 0x7F080130
			public const int textview_transaction_date_platform = 2131231024;
			
			// aapt resource value: 0x7F080134
			public const int textview_transaction_id = 2131231028;
			
			// aapt resource value: 0x7F080132
			public const int textview_transaction_points_platform = 2131231026;
			
			// aapt resource value: 0x7F080135
			public const int textview_transaction_sales_amount = 2131231029;
			
			// aapt resource value: 0x7F08012F
			public const int textview_transaction_store_name = 2131231023;
			
			// aapt resource value: 0x7F080131
			public const int textview_transaction_time = 2131231025;
			
			// aapt resource value: 0x7F080133
			public const int textview_transaction_type = 2131231027;
			
			// aapt resource value: 0x7F0800AE
			public const int TextViewAgeVerifyName = 2131230894;
			
			// aapt resource value: 0x7F0800AD
			public const int TextViewAgeVerifyResult = 2131230893;
			
			// aapt resource value: 0x7F080016
			public const int titleBar = 2131230742;
			
			// aapt resource value: 0x7F0800B3
			public const int titleTextView = 2131230899;
			
			// aapt resource value: 0x7F08012C
			public const int TransactionHistory_EndDate = 2131231020;
			
			// aapt resource value: 0x7F08012B
			public const int TransactionHistory_EndDateLabel = 2131231019;
			
			// aapt resource value: 0x7F08012A
			public const int TransactionHistory_EndDateLayout = 2131231018;
			
			// aapt resource value: 0x7F08012E
			public const int TransactionHistory_List = 2131231022;
			
			// aapt resource value: 0x7F08012D
			public const int TransactionHistory_Loading = 2131231021;
			
			// aapt resource value: 0x7F080129
			public const int TransactionHistory_StartDate = 2131231017;
			
			// aapt resource value: 0x7F080128
			public const int TransactionHistory_StartDateLabel = 2131231016;
			
			// aapt resource value: 0x7F080127
			public const int TransactionHistory_StartDateLayout = 2131231015;
			
			// aapt resource value: 0x7F08005F
			public const int tvAgeVerifyErrorMessage = 2131230815;
			
			// aapt resource value: 0x7F080060
			public const int tvAgeVerifyProcessing = 2131230816;
			
			// aapt resource value: 0x7F080075
			public const int tvAgeVerifyTwoErrorMessage = 2131230837;
			
			// aapt resource value: 0x7F080076
			public const int tvAgeVerifyTwoProcessing = 2131230838;
			
			// aapt resource value: 0x7F080065
			public const int tvSecondaryAddressOption = 2131230821;
			
			// aapt resource value: 0x7F080067
			public const int tvSsn4First = 2131230823;
			
			// aapt resource value: 0x7F080066
			public const int tvSsn4LastOption = 2131230822;
			
			// aapt resource value: 0x7F080034
			public const int txt_card_number = 2131230772;
			
			// aapt resource value: 0x7F080036
			public const int txt_last_name = 2131230774;
			
			// aapt resource value: 0x7F08002C
			public const int txt_my_rewards = 2131230764;
			
			// aapt resource value: 0x7F080032
			public const int txt_rewards_login_str = 2131230770;
			
			// aapt resource value: 0x7F08002D
			public const int txt_syralia_bux = 2131230765;
			
			// aapt resource value: 0x7F08000E
			public const int txtAddress1 = 2131230734;
			
			// aapt resource value: 0x7F08000D
			public const int txtBirthday = 2131230733;
			
			// aapt resource value: 0x7F08000C
			public const int txtBirthMonth = 2131230732;
			
			// aapt resource value: 0x7F080010
			public const int txtCity = 2131230736;
			
			// aapt resource value: 0x7F0800F4
			public const int txtCurrentRequiredActivity = 2131230964;
			
			// aapt resource value: 0x7F08001B
			public const int txtEmail = 2131230747;
			
			// aapt resource value: 0x7F080008
			public const int txtEmailAddress = 2131230728;
			
			// aapt resource value: 0x7F08007E
			public const int txtFeatureDesc = 2131230846;
			
			// aapt resource value: 0x7F08007D
			public const int txtFeatureInfo = 2131230845;
			
			// aapt resource value: 0x7F080018
			public const int txtFeedbackInstructions = 2131230744;
			
			// aapt resource value: 0x7F080009
			public const int txtFirstName = 2131230729;
			
			// aapt resource value: 0x7F08000A
			public const int txtLastName = 2131230730;
			
			// aapt resource value: 0x7F08001C
			public const int txtMessage = 2131230748;
			
			// aapt resource value: 0x7F080019
			public const int txtName = 2131230745;
			
			// aapt resource value: 0x7F08001A
			public const int txtPhone = 2131230746;
			
			// aapt resource value: 0x7F080013
			public const int txtPhoneNumber = 2131230739;
			
			// aapt resource value: 0x7F0800F2
			public const int txtPromoName = 2131230962;
			
			// aapt resource value: 0x7F08001D
			public const int txtResults = 2131230749;
			
			// aapt resource value: 0x7F080011
			public const int txtState = 2131230737;
			
			// aapt resource value: 0x7F080012
			public const int txtZipCode = 2131230738;
			
			// aapt resource value: 0x7F080023
			public const int under_banner_color = 2131230755;
			
			// aapt resource value: 0x7F08009A
			public const int useCouponButton = 2131230874;
			
			// aapt resource value: 0x7F0800EF
			public const int useCouponNowBtn = 2131230959;
			
			// aapt resource value: 0x7F080137
			public const int useNowBtn = 2131231031;
			
			// aapt resource value: 0x7F080142
			public const int versionPopupDismiss = 2131231042;
			
			// aapt resource value: 0x7F080141
			public const int versionPopupOk = 2131231041;
			
			// aapt resource value: 0x7F080140
			public const int versionPopupVersionText = 2131231040;
			
			// aapt resource value: 0x7F08007A
			public const int verticalNavAges = 2131230842;
			
			// aapt resource value: 0x7F08008B
			public const int wait_text = 2131230859;
			
			// aapt resource value: 0x7F080136
			public const int WarningTV = 2131231030;
			
			static Id() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7F040000
			public const int about_activity = 2130968576;
			
			// aapt resource value: 0x7F040001
			public const int activity_age_restriced = 2130968577;
			
			// aapt resource value: 0x7F040002
			public const int activity_edit_profile = 2130968578;
			
			// aapt resource value: 0x7F040003
			public const int activity_feedback = 2130968579;
			
			// aapt resource value: 0x7F040004
			public const int activity_loading = 2130968580;
			
			// aapt resource value: 0x7F040005
			public const int activity_main = 2130968581;
			
			// aapt resource value: 0x7F040006
			public const int activity_my_rewards_qr_card = 2130968582;
			
			// aapt resource value: 0x7F040007
			public const int activity_notifications = 2130968583;
			
			// aapt resource value: 0x7F040008
			public const int activity_rewards_login = 2130968584;
			
			// aapt resource value: 0x7F040009
			public const int ActivityRegister = 2130968585;
			
			// aapt resource value: 0x7F04000A
			public const int age_identity_verified = 2130968586;
			
			// aapt resource value: 0x7F04000B
			public const int age_verify_layout = 2130968587;
			
			// aapt resource value: 0x7F04000C
			public const int ChooseAgeRestrictedActivity = 2130968588;
			
			// aapt resource value: 0x7F04000D
			public const int club_prompt = 2130968589;
			
			// aapt resource value: 0x7F04000E
			public const int clubs_feature = 2130968590;
			
			// aapt resource value: 0x7F04000F
			public const int ConsentCertifyAlert = 2130968591;
			
			// aapt resource value: 0x7F040010
			public const int coupon_barcode = 2130968592;
			
			// aapt resource value: 0x7F040011
			public const int coupon_card = 2130968593;
			
			// aapt resource value: 0x7F040012
			public const int coupon_list_row = 2130968594;
			
			// aapt resource value: 0x7F040013
			public const int coupon_warning_popup = 2130968595;
			
			// aapt resource value: 0x7F040014
			public const int CyrotorAgeVerify = 2130968596;
			
			// aapt resource value: 0x7F040015
			public const int deal_card = 2130968597;
			
			// aapt resource value: 0x7F040016
			public const int deals_coupons = 2130968598;
			
			// aapt resource value: 0x7F040017
			public const int dial_confirmation_dialog = 2130968599;
			
			// aapt resource value: 0x7F040018
			public const int dialogNoInternet = 2130968600;
			
			// aapt resource value: 0x7F040019
			public const int divider = 2130968601;
			
			// aapt resource value: 0x7F04001A
			public const int left_drawer_item = 2130968602;
			
			// aapt resource value: 0x7F04001B
			public const int message_list_entry = 2130968603;
			
			// aapt resource value: 0x7F04001C
			public const int near_me_activity = 2130968604;
			
			// aapt resource value: 0x7F04001D
			public const int near_me_favorites_content_none = 2130968605;
			
			// aapt resource value: 0x7F04001E
			public const int near_me_list = 2130968606;
			
			// aapt resource value: 0x7F04001F
			public const int near_me_list_entry = 2130968607;
			
			// aapt resource value: 0x7F040020
			public const int near_me_list_entry_alt = 2130968608;
			
			// aapt resource value: 0x7F040021
			public const int near_me_store_details_layout = 2130968609;
			
			// aapt resource value: 0x7F040022
			public const int preview_DELI_COUPON = 2130968610;
			
			// aapt resource value: 0x7F040023
			public const int preview_DELI_HOT = 2130968611;
			
			// aapt resource value: 0x7F040024
			public const int preview_DELI_SCREEN_BODY = 2130968612;
			
			// aapt resource value: 0x7F040025
			public const int preview_DELI_WARNING = 2130968613;
			
			// aapt resource value: 0x7F040026
			public const int preview_DELI_WARNING_COUPON = 2130968614;
			
			// aapt resource value: 0x7F040027
			public const int privacy_policy = 2130968615;
			
			// aapt resource value: 0x7F040028
			public const int promo_list_item_clubs = 2130968616;
			
			// aapt resource value: 0x7F040029
			public const int promo_list_row = 2130968617;
			
			// aapt resource value: 0x7F04002A
			public const int quiz_layout = 2130968618;
			
			// aapt resource value: 0x7F04002B
			public const int simple_date_picker = 2130968619;
			
			// aapt resource value: 0x7F04002C
			public const int span_store_features_bullet = 2130968620;
			
			// aapt resource value: 0x7F04002D
			public const int splash_screen_load = 2130968621;
			
			// aapt resource value: 0x7F04002E
			public const int store_features = 2130968622;
			
			// aapt resource value: 0x7F04002F
			public const int transaction_history = 2130968623;
			
			// aapt resource value: 0x7F040030
			public const int transaction_history_list_entry = 2130968624;
			
			// aapt resource value: 0x7F040031
			public const int use_now_warning = 2130968625;
			
			// aapt resource value: 0x7F040032
			public const int UserSettings = 2130968626;
			
			// aapt resource value: 0x7F040033
			public const int version_popup = 2130968627;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Mipmap {
			
			// aapt resource value: 0x7F030000
			public const int ic_launcher = 2130903040;
			
			static Mipmap() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7F060000
			public const int app_name = 2131099648;
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7F070000
			public const int AppTheme = 2131165184;
			
			// aapt resource value: 0x7F070001
			public const int NoBarActivityTheme = 2131165185;
			
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
