/*
 * Declares an internal notification interface and a public class with fixed title, body and id
 * constants and a method taking a DateTime.
 */
using System;

namespace TorriVo.Core.Model.Services {

    internal interface ILocalNotificationService {
        void SetupNotification(DateTime dateTime);

    }

    public class LocalNotificationService
    {
        const string _kTitle = "Time to practice";
        const string _kBody = "Reach your daily conjugation goal";
        const int _id = 101;

        public void SetupNotification(DateTime dateTime)
        {
        }


    }
}
