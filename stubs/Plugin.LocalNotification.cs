// Stand-in for Plugin.LocalNotification: no system shows notifications here, so the scheduled
// requests are kept until they are cancelled.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.LocalNotification
{
    public enum NotificationRepeat
    {
        Daily,
    }

    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }
        public NotificationRepeat RepeatType { get; set; }
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public NotificationRequestSchedule Schedule { get; set; } = new NotificationRequestSchedule();
    }

    public interface INotificationService
    {
        bool Show(NotificationRequest request);
        bool CancelAll();
        Task<IList<NotificationRequest>> GetPendingNotificationList();
    }

    public class NotificationServiceImpl : INotificationService
    {
        private readonly List<NotificationRequest> _pending = new List<NotificationRequest>();

        /// <summary>
        /// This stub keeps every request as pending, even one with no NotifyTime, which the plugin
        /// would show at once.
        /// </summary>
        public bool Show(NotificationRequest request)
        {
            _pending.RemoveAll(r => r.NotificationId == request.NotificationId);
            _pending.Add(request);
            return true;
        }

        public bool CancelAll()
        {
            _pending.Clear();
            return true;
        }

        public Task<IList<NotificationRequest>> GetPendingNotificationList() =>
            Task.FromResult<IList<NotificationRequest>>(new List<NotificationRequest>(_pending));
    }

    public static class LocalNotificationCenter
    {
        public static INotificationService Current { get; } = new NotificationServiceImpl();
    }
}
