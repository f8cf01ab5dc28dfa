/*
 * Message that wraps one Uri, set at construction and settable later.
 */
using System;

namespace GalneNix.Messages
{
    public class DeepLinkMessage
    {
        public Uri Uri { get; set; }

        public DeepLinkMessage(Uri uri)
        {
            Uri = uri;
        }
    }
}
