// Stand-in for the hearing aids within the radio's reach: reads the device file (JSON) that describes them.
// Path: the environment variable GALNENIX_BLE_DEVICES, else devices.json next to this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Extensions;

namespace Plugin.BLE
{
    internal static class DeviceFile
    {
        public const string PathVariable = "GALNENIX_BLE_DEVICES";

        public static string FilePath
        {
            get
            {
                var fromEnvironment = Environment.GetEnvironmentVariable(PathVariable);
                if (!string.IsNullOrWhiteSpace(fromEnvironment))
                {
                    return Path.GetFullPath(fromEnvironment);
                }
                var directory = Path.GetDirectoryName(typeof(DeviceFile).Assembly.Location);
                if (string.IsNullOrEmpty(directory))
                {
                    directory = AppContext.BaseDirectory;
                }
                return Path.Combine(directory, "devices.json");
            }
        }

        /// <summary>The devices of the file. A missing or unreadable file gives none, with the reason on standard error.</summary>
        public static List<Device> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                Console.Error.WriteLine("Plugin.BLE stand-in: no device file at " + path + "; no device is in range.");
                return new List<Device>();
            }
            try
            {
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    ReadCommentHandling = JsonCommentHandling.Skip,
                    AllowTrailingCommas = true
                };
                var file = JsonSerializer.Deserialize<FileJson>(File.ReadAllText(path), options);
                return (file?.Devices ?? new List<DeviceJson>()).Select(ToDevice).ToList();
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("Plugin.BLE stand-in: cannot read the device file " + path + ": " + exception.Message + "; no device is in range.");
                return new List<Device>();
            }
        }

        private static Device ToDevice(DeviceJson json)
        {
            if (json.Id == Guid.Empty)
            {
                throw new FormatException("device '" + json.Name + "' has no id");
            }
            var advertisedServices = (json.AdvertisedServices ?? new List<Guid>()).ToList();
            var records = new List<AdvertisementRecord>();
            if (!string.IsNullOrEmpty(json.ManufacturerData))
            {
                records.Add(new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, Hex.Parse(json.ManufacturerData)));
            }
            if (advertisedServices.Count > 0)
            {
                // Over the air a 128-bit UUID is sent least significant byte first: the reverse of its written form.
                var bytes = advertisedServices.SelectMany(uuid => Hex.Parse(uuid.ToString("N")).Reverse()).ToArray();
                records.Add(new AdvertisementRecord(AdvertisementRecordType.UuidsIncomplete128Bit, bytes));
            }
            var services = (json.Services ?? new List<ServiceJson>())
                .Select(s => new Service(s.Uuid, (s.Characteristics ?? new List<CharacteristicJson>())
                    .Select(c => new Characteristic(c.Uuid, ValueOf(c))).ToList()))
                .ToList();
            var answers = (json.Answers ?? new List<AnswerJson>())
                .Select(a => new Answer { On = a.On, Prefix = Hex.Parse(a.Prefix), Notify = a.Notify, Value = Hex.Parse(a.Value), Keep = a.Keep, CarryBit = a.CarryBit, CarryBits = a.CarryBits })
                .ToList();
            var device = new Device(json.Id, json.Name ?? string.Empty, json.Rssi, json.Paired, records, advertisedServices, services, answers);
            foreach (var answer in answers.Where(a => device.FindCharacteristic(a.Notify) == null))
            {
                Console.Error.WriteLine("Plugin.BLE stand-in: " + device.Name + " answers on " + answer.Notify + ", which it does not have.");
            }
            return device;
        }

        private static byte[] ValueOf(CharacteristicJson json)
        {
            if (json.Value != null)
            {
                return Hex.Parse(json.Value);
            }
            return json.Text != null ? Encoding.UTF8.GetBytes(json.Text) : new byte[0];
        }

        private class FileJson
        {
            public List<DeviceJson> Devices { get; set; }
        }

        private class DeviceJson
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public int Rssi { get; set; }
            public bool Paired { get; set; }
            public string ManufacturerData { get; set; }
            public List<Guid> AdvertisedServices { get; set; }
            public List<ServiceJson> Services { get; set; }
            public List<AnswerJson> Answers { get; set; }
        }

        private class ServiceJson
        {
            public Guid Uuid { get; set; }
            public List<CharacteristicJson> Characteristics { get; set; }
        }

        private class CharacteristicJson
        {
            public Guid Uuid { get; set; }
            /// <summary>The bytes as hex.</summary>
            public string Value { get; set; }
            /// <summary>Or the bytes as UTF-8 text (used when Value is absent).</summary>
            public string Text { get; set; }
        }

        private class AnswerJson
        {
            public Guid On { get; set; }
            public string Prefix { get; set; }
            public Guid Notify { get; set; }
            public string Value { get; set; }
            public int Keep { get; set; }
            public int CarryBit { get; set; }
            public int CarryBits { get; set; }
        }
    }
}
