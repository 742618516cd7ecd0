namespace TORTENOR
{
    /// <summary>
    /// Body of every data and version call. Property names are the JSON keys, so renaming one
    /// changes the wire format.
    /// </summary>
    class user_det_apidata
    {
        public int type { get; set; }
        public string auth_key { get; set; }
        public int userid { get; set; }
    }
}
