/*
 * Holds the app's endpoint addresses, client identifiers and OAuth settings as two parallel sets
 * of static values, a Pro_ set and a Dev_ set. The selector properties at the bottom choose
 * between the sets when they are read. Each selector is an expression-bodied getter that checks
 * product_env on every access and caches nothing. Setting product_env before the first selector
 * read gives the whole app one environment. Changing it later affects only reads made after the
 * change, not strings that callers have already copied.
 */
using Newtonsoft.Json;
using Xamarin;
using Xamarin.Essentials;

namespace Infra.Common.Config
{
    public static class Configuration
    {
        /// <summary>
        /// This is the environment switch read by every selector property: true chooses the Pro_
        /// value and false chooses the Dev_ value. It is a mutable public field, so any code can
        /// flip it at runtime.
        /// </summary>
        public static bool product_env = true;

        #region Pro

        /// <summary>
        /// Each Pro_ entry here has a Dev_ entry with the same suffix, and only the selector
        /// properties below pair them. Adding an endpoint therefore means adding both fields and a
        /// selector. The public fields are writable, and a selector returns a replaced value on its
        /// next read.
        /// </summary>
        public static string Pro_GarsaTec_api = "http://partner.ticketing.example/";
        public static string Pro_KhuyenMai_api = "https://railway.example/";
        public static string Pro_web = "https://railway.example/";
        public static string Pro_HoaDonHN_web = "http://hoadon.invoice-north.example/";
        public static string Pro_HoaDonSG_web = "http://hoadon.invoice-south.example/";

        public static string Pro_PARTNER_UID = "YOUR_PRO_PARTNER_UID";
        public static string Pro_MaCV = "APP01";
        public static string Pro_msg = "http://msg2.ticketing.example:8324/";
        public static string Pro_Auth = "https://dev2.cauthentication.ticketing.example:9998/";

        public static string Pro_Auth_FogotPassword = "http://dev2.authadmin.ticketing.example:10006/";

        public static string Pro_MGarsaTec_api = "";

        public static string Pro_KeyCloak_Root = "https://account.ticketing.example/auth/realms/Logistic/";
        public static string Pro_Web_api = "http://api.transport.example/";
        public static string Pro_Mobile_api = "http://mapi.transport.example/";

        public static string Pro_DanhMuc_api = "http://danhmuc.transport.example/";
        /// <summary>
        /// Unlike its neighbours this is a private const, so it cannot be reassigned and is
        /// reachable from outside only through Socket_url. Pro_GPS_url is handled the same way
        /// through GPS_url.
        /// </summary>
        private const string Pro_Socket_url = "ws://socket.transport.example/mqtt";
        public static string Pro_File_url = "http://files.transport.example/";
        public static string Pro_Admin_url = "http://admin.transport.example/";
        private const string Pro_GPS_url = "http://admin.transport.example/#/vantai/timkiemgpsdaukeo/chitiet/";

        #endregion

        #region Dev

        /// <summary>
        /// The selectors return these values while product_env is false. Unlike the Pro_ socket and
        /// GPS entries, every Dev_ field is public and writable.
        /// </summary>
        public static string Dev_KeyCloak_Root =
            "http://account.logis.ticketing.example/auth/realms/development/";

        public static string Dev_Web_api = "http://api.logis.ticketing.example/";
        public static string Dev_Mobile_api = "http://mapi.logis.ticketing.example/";
        public static string Dev_DanhMuc_api = "http://danhmuc.logis.ticketing.example/";
        public static string Dev_Socket_url = "ws://socket.logis.ticketing.example:9104/mqtt";
        public static string Dev_File_url = "http://files.logis.ticketing.example/";
        public static string Dev_Admin_url = "http://admin.logis.ticketing.example/";
        public static string Dev_GPS_url = "http://web.logis.ticketing.example/#/vantai/timkiemgpsdaukeo/chitiet/";
        public static string Dev_GarsaTec_api = "http://dev2.partner.ticketing.example:83/";
        public static string Dev_KhuyenMai_api = "http://dev2.khuyenmai.ticketing.example:1083/";
        public static string Dev_web = "http://dev.ticketing.example:8080/";
        public static string Dev_HoaDonHN_web = "http://hoadon.invoice-north.example/";
        public static string Dev_HoaDonSG_web = "http://hoadon.invoice-south.example/";

        public static string Dev_PARTNER_UID = "YOUR_DEV_PARTNER_UID";
        public static string Dev_MaCV = "MOBAM";
        public static string Dev_msg = "http://dev.msg.ticketing.example:8082/";
        public static string Dev_Auth = "http://dev2.cauthentication.ticketing.example:9998/";

        public static string Dev_Auth_FogotPassword = "http://dev2.authadmin.ticketing.example:10006/";

        public static string Dev_MGarsaTec_api = "http://dev2.partner.ticketing.example:4568/";

        #endregion

        #region social

        public static string AppName = "GarsaTec";

        #region Google_Authentication

        /// <summary>
        /// Google client identifiers come as per-platform, per-environment pairs. GoogleiOSClientId
        /// and GoogleAndroidClientId below pick the entry for the current environment.
        /// </summary>
        public static string Pro_GoogleiOSClientId =
            "YOUR_GOOGLE_IOS_CLIENT_ID.apps.googleusercontent.com";

        public static string Pro_GoogleAndroidClientId =
            "YOUR_GOOGLE_ANDROID_CLIENT_ID.apps.googleusercontent.com";

        public static string Dev_GoogleiOSClientId =
            "YOUR_GOOGLE_IOS_CLIENT_ID.apps.googleusercontent.com";

        public static string Dev_GoogleAndroidClientId =
            "YOUR_GOOGLE_ANDROID_CLIENT_ID.apps.googleusercontent.com";

        /// <summary>
        /// The two scopes are joined by concatenation, and the trailing space inside the first
        /// literal is the only separator. The result is two scope URLs separated by one space, the
        /// delimiter OAuth 2.0 uses for scope lists. Without that space they would fuse into one
        /// unrecognised scope.
        /// </summary>
        public static string GoogleScope = "https://www.googleapis.com/auth/userinfo.email " +
                                           "https://www.googleapis.com/auth/userinfo.profile";

        /// <summary>
        /// These three Google endpoints have no Pro_/Dev_ split and are the same whatever
        /// product_env holds.
        /// </summary>
        public static string GoogleAuthorizeUrl = "https://accounts.google.com/o/oauth2/v2/auth";
        public static string GoogleAccessTokenUrl = "https://www.googleapis.com/oauth2/v4/token";
        public static string GoogleUserInfoUrl = "https://www.googleapis.com/oauth2/v2/userinfo";

        /// <summary>
        /// Each redirect has the form com.googleusercontent.apps. followed by a client identifier
        /// and then :/oauth2redirect. GoogleiOSRedirectUrl and GoogleAndroidRedirectUrl choose
        /// between the Pro_ and Dev_ forms.
        /// </summary>
        public static string Pro_GoogleiOSRedirectUrl =
            "com.googleusercontent.apps.YOUR_GOOGLE_IOS_CLIENT_ID:/oauth2redirect";

        public static string Pro_GoogleAndroidRedirectUrl =
            "com.googleusercontent.apps.YOUR_GOOGLE_ANDROID_CLIENT_ID:/oauth2redirect";
        
        
        public static string Dev_GoogleiOSRedirectUrl =
            "com.googleusercontent.apps.YOUR_GOOGLE_IOS_CLIENT_ID:/oauth2redirect";

        public static string Dev_GoogleAndroidRedirectUrl =
            "com.googleusercontent.apps.YOUR_GOOGLE_ANDROID_CLIENT_ID:/oauth2redirect";


        /// <summary>
        /// These two equal the matching Dev_ redirect URLs without the :/oauth2redirect part. They
        /// have no Pro_ counterpart, and no selector in this class reads them.
        /// </summary>
        public static string Dev_GoogleiOSRedirect =
            "com.googleusercontent.apps.YOUR_GOOGLE_IOS_CLIENT_ID";

        public static string Dev_GoogleAndroidRedirect =
            "com.googleusercontent.apps.YOUR_GOOGLE_ANDROID_CLIENT_ID";

        public static string GoogleAndroidSecret = "YOUR_GOOGLE_ANDROID_SECRET";

        #endregion

        #region FaceBook_Authentication

        public static string Pro_FacebookClientId = "YOUR_FACEBOOK_APP_ID";
        public static string Dev_FacebookClientId = "YOUR_FACEBOOK_APP_ID";

        /// <summary>
        /// The scopes are comma-separated here, unlike GoogleScope, which uses a space.
        /// </summary>
        public static string FacebookScope = "public_profile,email";
        public static string FacebookAuthorizeUrl = "https://www.facebook.com/v2.0/dialog/oauth/";
        public static string FacebookAccessTokenUrl = "https://www.facebook.com/connect/login_success.html";

        /// <summary>
        /// The query ends with a literal {accessToken} segment that nothing in this class fills in,
        /// so the segment has to be replaced before the string is requested.
        /// </summary>
        public static string FacebookUserInfoUrl =
            "https://graph.facebook.com/v2.7/me/?fields=name,picture,work,age_range,birthday,devices,email,first_name,last_name,gender&access_token={accessToken}";

        public static string FacebookRedirectUrl = "https://www.facebook.com/connect/login_success.html";

        #endregion

        #endregion

        /// <summary>
        /// Example: with product_env true, Web_api yields Pro_Web_api. After product_env is set to
        /// false, the next read yields Dev_Web_api, while a string read earlier stays the Pro_ one.
        /// </summary>
        public static string Partner_UID => product_env ? Pro_PARTNER_UID : Dev_PARTNER_UID;
        public static string MaCV => product_env ? Pro_MaCV : Dev_MaCV;
        public static string Socket_url => product_env ? Pro_Socket_url : Dev_Socket_url;
        public static string File_url => product_env ? Pro_File_url : Dev_File_url;
        public static string DanhMuc_api => product_env ? Pro_DanhMuc_api : Dev_DanhMuc_api;
        public static string Web_api => product_env ? Pro_Web_api : Dev_Web_api;
        public static string Mobile_api => product_env ? Pro_Mobile_api : Dev_Mobile_api;
        public static string GarsaTec_api => product_env ? Pro_GarsaTec_api : Dev_GarsaTec_api;
        public static string KhuyenMai_api => product_env ? Pro_KhuyenMai_api : Dev_KhuyenMai_api;
        public static string Website => product_env ? Pro_web : Dev_web;
        public static string KeyCloak_Root => product_env ? Pro_KeyCloak_Root : Dev_KeyCloak_Root;
        public static string Admin_url => product_env ? Pro_Admin_url : Dev_Admin_url;
        public static string GPS_url => product_env ? Pro_GPS_url : Dev_GPS_url;
        public static string HoaDonHN_url => product_env ? Pro_HoaDonHN_web : Dev_HoaDonHN_web;
        public static string HoaDonSG_url => product_env ? Pro_HoaDonSG_web : Dev_HoaDonSG_web;
        public static string Msg_Url => product_env ? Pro_msg : Dev_msg;
        public static string Auth_Url => product_env ? Pro_Auth : Dev_Auth;
        public static string AuthFogotPassword_Url => product_env ? Pro_Auth_FogotPassword : Dev_Auth_FogotPassword;

        public static string MGarsaTec_api => product_env ? Pro_MGarsaTec_api : Dev_MGarsaTec_api;

        public static string FacebookClientId => product_env ? Pro_FacebookClientId : Dev_FacebookClientId;

        public static string GoogleiOSClientId => product_env ? Pro_GoogleiOSClientId : Dev_GoogleiOSClientId;

        public static string GoogleAndroidClientId =>
            product_env ? Pro_GoogleAndroidClientId : Dev_GoogleAndroidClientId;

        public static string GoogleiOSRedirectUrl => product_env ? Pro_GoogleiOSRedirectUrl : Dev_GoogleiOSRedirectUrl;

        public static string GoogleAndroidRedirectUrl =>
            product_env ? Pro_GoogleAndroidRedirectUrl : Dev_GoogleAndroidRedirectUrl;
    }
}
