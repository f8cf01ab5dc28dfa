// Stand-in for the video SDK's SDP model (FM.IceLink.Sdp MediaDescription, PacketTimeAttribute,
// MaxPacketTimeAttribute, and Sdp.Rtp MapAttribute, FormatParametersAttribute): a real, small store of one
// media section's attributes that parses and writes the SDP lines it knows (m=, a=rtpmap, a=fmtp, a=ptime,
// a=maxptime) and keeps any other a= line as it is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FM.IceLink.Sdp.Rtp;

namespace FM.IceLink.Sdp
{
    /// <summary>Base of an a= line.</summary>
    public abstract class SdpAttribute
    {
        /// <summary>The text after "a=".</summary>
        public abstract string Value { get; }

        public override string ToString()
        {
            return "a=" + Value;
        }
    }

    /// <summary>An a= line this model does not read.</summary>
    public class GenericAttribute : SdpAttribute
    {
        private readonly string _Value;

        public GenericAttribute(string value)
        {
            _Value = value;
        }

        public override string Value { get { return _Value; } }
    }

    /// <summary>a=ptime:N (milliseconds).</summary>
    public class PacketTimeAttribute : SdpAttribute
    {
        public PacketTimeAttribute(int packetTime)
        {
            PacketTime = packetTime;
        }

        public int PacketTime { get; set; }

        public override string Value { get { return "ptime:" + PacketTime.ToString(CultureInfo.InvariantCulture); } }
    }

    /// <summary>a=maxptime:N (milliseconds).</summary>
    public class MaxPacketTimeAttribute : SdpAttribute
    {
        public MaxPacketTimeAttribute(int maxPacketTime)
        {
            MaxPacketTime = maxPacketTime;
        }

        public int MaxPacketTime { get; set; }

        public override string Value { get { return "maxptime:" + MaxPacketTime.ToString(CultureInfo.InvariantCulture); } }
    }

    /// <summary>One media section (m= line and its attributes).</summary>
    public class MediaDescription
    {
        private readonly List<SdpAttribute> _Attributes = new List<SdpAttribute>();

        public MediaDescription(string mediaType)
        {
            MediaType = mediaType;
            Port = 9;
            TransportProtocol = "UDP/TLS/RTP/SAVPF";
        }

        /// <summary>"audio", "video", ...</summary>
        public string MediaType { get; set; }

        public int Port { get; set; }

        public string TransportProtocol { get; set; }

        public SdpAttribute[] Attributes
        {
            get { return _Attributes.ToArray(); }
        }

        public void AddAttribute(SdpAttribute attribute)
        {
            if (attribute != null)
            {
                _Attributes.Add(attribute);
            }
        }

        public bool RemoveAttribute(SdpAttribute attribute)
        {
            return _Attributes.Remove(attribute);
        }

        public MapAttribute[] RtpMapAttributes
        {
            get
            {
                var maps = new List<MapAttribute>();
                foreach (var attribute in _Attributes)
                {
                    var map = attribute as MapAttribute;
                    if (map != null)
                    {
                        maps.Add(map);
                    }
                }
                return maps.ToArray();
            }
        }

        /// <summary>
        /// The rtpmap for this encoding: same name (ignoring case) and clock rate, and the same encoding
        /// parameters when both give them (a missing channel count reads as "1"). Null when there is none.
        /// </summary>
        public MapAttribute GetRtpMapAttribute(string formatName, int clockRate, string formatParameters)
        {
            foreach (var map in RtpMapAttributes)
            {
                if (!string.Equals(map.FormatName, formatName, StringComparison.OrdinalIgnoreCase) || map.ClockRate != clockRate)
                {
                    continue;
                }
                var a = string.IsNullOrEmpty(map.FormatParameters) ? "1" : map.FormatParameters;
                var b = string.IsNullOrEmpty(formatParameters) ? "1" : formatParameters;
                if (a == b)
                {
                    return map;
                }
            }
            return null;
        }

        public MapAttribute GetRtpMapAttribute(int payloadType)
        {
            foreach (var map in RtpMapAttributes)
            {
                if (map.PayloadType == payloadType)
                {
                    return map;
                }
            }
            return null;
        }

        public PacketTimeAttribute GetPacketTimeAttribute()
        {
            foreach (var attribute in _Attributes)
            {
                var ptime = attribute as PacketTimeAttribute;
                if (ptime != null)
                {
                    return ptime;
                }
            }
            return null;
        }

        public MaxPacketTimeAttribute GetMaxPacketTimeAttribute()
        {
            foreach (var attribute in _Attributes)
            {
                var maxPtime = attribute as MaxPacketTimeAttribute;
                if (maxPtime != null)
                {
                    return maxPtime;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads one media section, e.g. "m=audio 9 UDP/TLS/RTP/SAVPF 111\r\na=rtpmap:111 opus/48000/2\r\n
        /// a=fmtp:111 useinbandfec=1\r\na=ptime:20". An a=fmtp line is tied to the rtpmap of its payload type.
        /// </summary>
        public static MediaDescription Parse(string text)
        {
            var description = new MediaDescription("audio");
            var pendingFmtp = new List<FormatParametersAttribute>();
            foreach (var rawLine in (text ?? string.Empty).Split('\n'))
            {
                var line = rawLine.Trim();
                // Only m= and a= lines are read here. Any other line, such as c= or b=, is dropped
                // and is not written back by ToString. The SDK's MediaDescription keeps its
                // connection data and bandwidth lines.
                if (line.StartsWith("m=", StringComparison.Ordinal))
                {
                    var parts = line.Substring(2).Split(' ');
                    description.MediaType = parts[0];
                    int port;
                    if (parts.Length > 1 && ParseAssistant.TryParseIntegerValue(parts[1], out port))
                    {
                        description.Port = port;
                    }
                    if (parts.Length > 2)
                    {
                        description.TransportProtocol = parts[2];
                    }
                }
                else if (line.StartsWith("a=", StringComparison.Ordinal))
                {
                    var value = line.Substring(2);
                    SdpAttribute attribute = null;
                    int number;
                    if (value.StartsWith("rtpmap:", StringComparison.Ordinal))
                    {
                        attribute = MapAttribute.TryParseValue(value.Substring(7));
                    }
                    else if (value.StartsWith("fmtp:", StringComparison.Ordinal))
                    {
                        var fmtp = FormatParametersAttribute.TryParseValue(value.Substring(5));
                        if (fmtp != null)
                        {
                            pendingFmtp.Add(fmtp);
                            continue;
                        }
                    }
                    else if (value.StartsWith("ptime:", StringComparison.Ordinal) && ParseAssistant.TryParseIntegerValue(value.Substring(6), out number))
                    {
                        attribute = new PacketTimeAttribute(number);
                    }
                    else if (value.StartsWith("maxptime:", StringComparison.Ordinal) && ParseAssistant.TryParseIntegerValue(value.Substring(9), out number))
                    {
                        attribute = new MaxPacketTimeAttribute(number);
                    }
                    description.AddAttribute(attribute ?? new GenericAttribute(value));
                }
            }
            foreach (var fmtp in pendingFmtp)
            {
                var map = description.GetRtpMapAttribute(fmtp.PayloadType);
                if (map != null)
                {
                    map.RelatedFormatParametersAttribute = fmtp;
                }
                else
                {
                    description.AddAttribute(new GenericAttribute(fmtp.Value));
                }
            }
            return description;
        }

        /// <summary>The section as SDP lines (CRLF); each rtpmap is followed by its a=fmtp.</summary>
        public override string ToString()
        {
            var payloadTypes = new List<string>();
            foreach (var map in RtpMapAttributes)
            {
                payloadTypes.Add(map.PayloadType.ToString(CultureInfo.InvariantCulture));
            }
            var sb = new StringBuilder();
            sb.Append("m=").Append(MediaType).Append(' ').Append(Port).Append(' ').Append(TransportProtocol);
            foreach (var pt in payloadTypes)
            {
                sb.Append(' ').Append(pt);
            }
            sb.Append("\r\n");
            foreach (var attribute in _Attributes)
            {
                sb.Append(attribute).Append("\r\n");
                var map = attribute as MapAttribute;
                if (map != null && map.RelatedFormatParametersAttribute != null)
                {
                    sb.Append(map.RelatedFormatParametersAttribute).Append("\r\n");
                }
            }
            return sb.ToString();
        }
    }
}

namespace FM.IceLink.Sdp.Rtp
{
    /// <summary>a=rtpmap:PT name/clock[/params], with the a=fmtp of the same payload type.</summary>
    public class MapAttribute : SdpAttribute
    {
        public MapAttribute(int payloadType, string formatName, int clockRate)
            : this(payloadType, formatName, clockRate, null)
        {
        }

        public MapAttribute(int payloadType, string formatName, int clockRate, string formatParameters)
        {
            PayloadType = payloadType;
            FormatName = formatName;
            ClockRate = clockRate;
            FormatParameters = formatParameters;
        }

        public int PayloadType { get; set; }

        public string FormatName { get; set; }

        public int ClockRate { get; set; }

        public string FormatParameters { get; set; }

        /// <summary>The a=fmtp line of this payload type (null when there is none).</summary>
        public FormatParametersAttribute RelatedFormatParametersAttribute { get; set; }

        public override string Value
        {
            get
            {
                return "rtpmap:" + PayloadType.ToString(CultureInfo.InvariantCulture) + " " + FormatName + "/" + ClockRate.ToString(CultureInfo.InvariantCulture)
                    + (string.IsNullOrEmpty(FormatParameters) ? "" : "/" + FormatParameters);
            }
        }

        internal static MapAttribute TryParseValue(string value)
        {
            var space = value.IndexOf(' ');
            int payloadType;
            if (space < 0 || !ParseAssistant.TryParseIntegerValue(value.Substring(0, space), out payloadType))
            {
                return null;
            }
            var parts = value.Substring(space + 1).Trim().Split('/');
            int clockRate;
            if (parts.Length < 2 || !ParseAssistant.TryParseIntegerValue(parts[1], out clockRate))
            {
                return null;
            }
            return new MapAttribute(payloadType, parts[0], clockRate, parts.Length > 2 ? parts[2] : null);
        }
    }

    /// <summary>a=fmtp:PT key=value;key=value (the order of the keys is kept).</summary>
    public class FormatParametersAttribute : SdpAttribute
    {
        private readonly List<KeyValuePair<string, string>> _Parameters = new List<KeyValuePair<string, string>>();

        public FormatParametersAttribute(int payloadType)
        {
            PayloadType = payloadType;
        }

        public int PayloadType { get; set; }

        /// <summary>Sets a parameter (a null value writes the bare key).</summary>
        public void SetFormatSpecificParameter(string name, string value)
        {
            for (var i = 0; i < _Parameters.Count; i++)
            {
                if (string.Equals(_Parameters[i].Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    _Parameters[i] = new KeyValuePair<string, string>(_Parameters[i].Key, value);
                    return;
                }
            }
            _Parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>The parameter's value (key compared ignoring case); false when absent.</summary>
        public bool TryGetFormatSpecificParameter(string name, out string value)
        {
            foreach (var parameter in _Parameters)
            {
                if (string.Equals(parameter.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    value = parameter.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        public string GetFormatSpecificParameter(string name)
        {
            string value;
            return TryGetFormatSpecificParameter(name, out value) ? value : null;
        }

        public bool RemoveFormatSpecificParameter(string name)
        {
            return _Parameters.RemoveAll(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)) > 0;
        }

        public override string Value
        {
            get
            {
                var parts = new List<string>();
                foreach (var parameter in _Parameters)
                {
                    parts.Add(parameter.Value == null ? parameter.Key : parameter.Key + "=" + parameter.Value);
                }
                return "fmtp:" + PayloadType.ToString(CultureInfo.InvariantCulture) + " " + string.Join(";", parts);
            }
        }

        internal static FormatParametersAttribute TryParseValue(string value)
        {
            var space = value.IndexOf(' ');
            int payloadType;
            if (space < 0 || !ParseAssistant.TryParseIntegerValue(value.Substring(0, space), out payloadType))
            {
                return null;
            }
            var fmtp = new FormatParametersAttribute(payloadType);
            foreach (var part in value.Substring(space + 1).Split(';'))
            {
                var pair = part.Trim();
                if (pair.Length == 0)
                {
                    continue;
                }
                var eq = pair.IndexOf('=');
                if (eq < 0)
                {
                    fmtp.SetFormatSpecificParameter(pair, null);
                }
                else
                {
                    fmtp.SetFormatSpecificParameter(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim());
                }
            }
            return fmtp;
        }
    }
}
