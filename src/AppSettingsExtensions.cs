/*
 * Builds Photon Chat settings from the realtime AppSettings by copying the chat AppId, version,
 * logging and protocol, and passes null for the region when best-region is on and null for the
 * server when the default name server is used.
 */
using Photon.Chat;
using Photon.Realtime; 

public static class AppSettingsExtensions
{
    public static ChatAppSettings GetChatSettings(this AppSettings appSettings)
    {
        ChatAppSettings result = new ChatAppSettings();
        result.AppId = appSettings.AppIdChat;
        result.AppVersion = appSettings.AppVersion;
        result.FixedRegion = appSettings.IsBestRegion ? null : appSettings.FixedRegion;
        result.NetworkLogging = appSettings.NetworkLogging;
        result.Protocol = appSettings.Protocol;
        result.Server = appSettings.IsDefaultNameServer ? null : appSettings.Server;

        return result;
    }
}
