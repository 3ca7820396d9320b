namespace evranex.com.utils
{
    /// <summary>
    /// Which parts of the app the signed-in user sees; the host sets them from the tenant's configuration.
    /// </summary>
    public class ComponentVisibilityManager
    {
        private static readonly ComponentVisibilityManager _objInstance = new ComponentVisibilityManager();

        public static ComponentVisibilityManager Instance { get { return _objInstance; } }

        public bool MyResourceVisibility { get; set; }
        public bool ClassResourceVisibility { get; set; }
        public bool TeacherResourceVisibility { get; set; }
        public bool AnalyticsButtonVisibility { get; set; }
    }
}
