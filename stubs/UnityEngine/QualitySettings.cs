// Stand-in for UnityEngine.QualitySettings (Unity engine): the vertical sync setting.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
