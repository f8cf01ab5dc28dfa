/*
 * Persists one FitBit data-logging sample per row, pairing a generated key with the sample's own
 * Id, side, program link, order, and class and level readings. The model constructor parses the
 * creation-time text, upper-cases the side and renames a few fields. ToModel maps them back and
 * writes the time in round-trip form.
 */
using System;
using GalneNix.Models.DataLogging;
using SQLite.Net.Attributes;

namespace GalneNix.Dao
{
    public class FitBitDao
    {
        /// <summary>
        /// InternalId, not the sample Id, is the table key, so rows with the same sample Id can
        /// coexist.
        /// </summary>
        [PrimaryKey]
        public string InternalId { get; set; }

        /// <summary>
        /// The mapping reads Id back as the model Id; sqlite-net maps only properties with a public setter.
        /// </summary>
        public string Id { get; set; }
        public DateTimeOffset RecordCreatedOn { get; set; }
        public int OpenTimeCounter { get; set; }
        public string ActiveProgramInfoId { get; set; }
        public int Order { get; set; }
        public string HearingDeviceSide { get; set; }
        public int OwnVoice { get; set; }
        public double Wind { get; set; }
        public int Class6 { get; set; }
        public int Class5 { get; set; }
        public int Class4 { get; set; }
        public int Class3 { get; set; }
        public int Class2 { get; set; }
        public int Class1 { get; set; }
        public double Level2 { get; set; }
        public double Level1 { get; set; }

        public FitBitDao()
        {
        }

        public FitBitDao(FitBitData model)
        {
            // A fresh GUID is created on each call, so converting the same model twice yields two
            // rows with different keys rather than one overwritten row.
            InternalId = Guid.NewGuid().ToString();
            Id = model.Id;
            // DateTime.Parse uses the current culture and throws FormatException when the
            // creation-time text cannot be read.
            RecordCreatedOn = DateTime.Parse(model.RecordCreationTime);
            // Property names differ from the model here: OperationTimeCounter is stored as
            // OpenTimeCounter and OrderId as Order, and ToModel maps them back the same way.
            OpenTimeCounter = model.OperationTimeCounter;
            ActiveProgramInfoId = model.ActiveProgramInfoId;
            Order = model.OrderId;
            HearingDeviceSide = model.HearingDeviceSide.ToUpperInvariant();
            OwnVoice = model.OwnVoice;
            Wind = model.Wind;
            Class6 = model.Class6;
            Class5 = model.Class5;
            Class4 = model.Class4;
            Class3 = model.Class3;
            Class2 = model.Class2;
            Class1 = model.Class1;
            Level2 = model.Level2;
            Level1 = model.Level1;
        }

        public FitBitData ToModel()
        {
            // The InternalId key is not part of the model, so it is lost on the way out, and a new
            // key is created if the model is stored again.
            return new FitBitData
            {
                Id = Id,
                RecordCreationTime = RecordCreatedOn.ToString("O"),
                OperationTimeCounter = OpenTimeCounter,
                ActiveProgramInfoId = ActiveProgramInfoId,
                OrderId = Order,
                HearingDeviceSide = HearingDeviceSide.ToUpperInvariant(),
                OwnVoice = OwnVoice,
                Wind = Wind,
                Class6 = Class6,
                Class5 = Class5,
                Class4 = Class4,
                Class3 = Class3,
                Class2 = Class2,
                Class1 = Class1,
                Level2 = Level2,
                Level1 = Level1
            };
        }
    }
}
