// Stand-in for Android's Notification (the Android OS cannot run here): the builder only
// keeps the title and text, which NotificationManager prints to the device screen.

using Android.Content;

namespace Android.App
{
    public class Notification
    {
        internal string Title { get; private set; }

        internal string Text { get; private set; }

        public class Builder
        {
            string _title;
            string _text;

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                return this;
            }

            public Notification Build()
            {
                return new Notification { Title = _title, Text = _text };
            }
        }
    }
}
