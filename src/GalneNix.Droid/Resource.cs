// The Android head's resource ids (what aapt generates into Resource.Designer.cs from res/): only the ids the code reads.
// There are no res/ files here; the numbers follow aapt's scheme (0x7f, type, index) and name nothing outside this class.
// Resource.Designer.cs (the other half of this partial class: UpdateIdValues) stays out of the build.
namespace GalneNix.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int Icon_Placeholder = 0x7f020000;
            public const int balloon_green = 0x7f020001;
            public const int balloon_grey = 0x7f020002;
            public const int ic_notification = 0x7f020003;
            public const int ic_notification_action_open = 0x7f020004;
            public const int push = 0x7f020005;
            public const int radar = 0x7f020006;
        }

        public partial class Layout
        {
            public const int MessageView = 0x7f030000;
            public const int VideoViewLayout = 0x7f030001;
            public const int activity_incoming_call = 0x7f030002;
        }

        public partial class String
        {
            public const int ApplicationName = 0x7f050000;
            public const int app_name = 0x7f050001;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f060000;
        }

        public partial class Id
        {
            public const int ImageView_MessageAvatar = 0x7f070000;
            public const int Layout_MessageInner = 0x7f070001;
            public const int Layout_MessageOuter = 0x7f070002;
            public const int TextView_MessageBody = 0x7f070003;
            public const int acceptImageView = 0x7f070004;
            public const int callTypeCallerName = 0x7f070005;
            public const int callTypeTextView = 0x7f070006;
            public const int declineImageView = 0x7f070007;
            public const int hcpImageView = 0x7f070008;
            public const int text_CallAccept = 0x7f070009;
            public const int text_CallDecline = 0x7f07000a;
            public const int videoView = 0x7f07000b;
        }
    }
}
