// Plain stand-in for the Unity Ads service: showing an ad only logs it and counts it in Advertisement.shownCount.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static int shownCount;

        public static void Show()
        {
            shownCount++;
            Debug.Log("Advertisement shown");
        }
    }
}
