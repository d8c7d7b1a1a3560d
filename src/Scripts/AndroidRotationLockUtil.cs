using UnityEngine;

public static class AndroidRotationLockUtil
{
    // Whether the device lets the screen turn (Android's auto-rotate setting); off an Android device, false.
    public static bool AllowAutorotation()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaObject resolver = activity.Call<AndroidJavaObject>("getContentResolver"))
        using (AndroidJavaClass settings = new AndroidJavaClass("android.provider.Settings$System"))
        {
            return settings.CallStatic<int>("getInt", resolver, "accelerometer_rotation", 0) == 1;
        }
#else
        return false;
#endif
    }
}
