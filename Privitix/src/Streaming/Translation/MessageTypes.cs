/*
 * Numbers the streaming message kinds from 0 and declares a no-argument notification callback.
 */
namespace Garsatra.Streaming.Translation
{
    public delegate void TranslationNotification();

    public enum MessageTypes { TranslatorManifest = 0, TranslatorAnswer, FrameKey,
    FrameNotKey, Mouse, NotificationSubscribe, NotificationSubscriptionStatus, Notification }
}
