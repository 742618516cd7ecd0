/*
 * Data-only class holding a user's ids, types and auth_key-related text values, with no logic.
 */
namespace TORTENOR
{
    class UserDet
    {
        public int userid { get; set; }
        public int app_type { get; set; }
        public string txt_in { get; set; }        
        public string auth_key { get; set; }
        public string OTP { get; set; }
        public int user_type { get; set; }
    }
}
