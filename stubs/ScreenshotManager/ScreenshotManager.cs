// Stand-in for Ultimate Screenshot Creator (AlmostEngine.Screenshot): ScreenshotManager, only used as a field type.
using UnityEngine;

namespace AlmostEngine.Screenshot
{
    public class ScreenshotManager : MonoBehaviour { }
}
