using System;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models
{
    /// <summary>A simple wrapping Exception class for storing additional CloudPro information.</summary>
    public class CloudProException : Exception
    {
        /// <summary>Gets the CloudProerror-type.</summary>
        public CloudProErrorCode ErrorCode { get; }

        /// <summary>Gets or sets the side of the accessory in binaural use cases.</summary>
        public Side Side { get; set; }

        /// <summary>Default constructor for the CloudProException.</summary>
        /// <paramref name="errorCode">errorCode (CloudProErrorCode) of this Exception.</paramref> 
        /// <paramref name="message">message (string) of this Exception. (optional)</paramref>
        /// <paramref name="innerEx">innerEx (Exception) of this Exception. (optional)</paramref>
        public CloudProException(CloudProErrorCode errorCode, string message = null, Exception innerEx = null) : base(message, innerEx)
        {
            // The error code is fixed when the exception is created; only Side can change
            // afterwards.
            ErrorCode = errorCode;
        }

        /// <summary>Returns a string representation of the object.</summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            // The error code and the inner exception are not part of this text.
            return $"Error while executing command for side '{Side}'. Message: {Message}";
        }
    }
}
