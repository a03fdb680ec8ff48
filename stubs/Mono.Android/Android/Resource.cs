// Stand-in for Mono.Android (Android host): the framework resource ids (android.R) the app and the stand-in use.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int WindowBackground = 0x01010054;
        }

        public sealed class Id
        {
            public const int Background = 0x01020000;
            public const int Empty = 0x01020004;
            public const int List = 0x0102000a;
            public const int Message = 0x0102000b;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
            public const int Title = 0x01020016;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
        }
    }
}
