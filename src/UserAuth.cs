/*
 * Data-only class grouping a password, auth_key and related values; it has no logic.
 */
namespace TORTENOR
{
    class UserAuth
      {
        public int app_type { get; set; }
        public string txt_in { get; set; }
        public string txt_pass { get; set; }
        public string auth_key { get; set; }
        public string OTP { get; set; }
      }
}
