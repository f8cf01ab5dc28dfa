/*
 * Every message exchanged with the fitting cloud hub derives from CloudBaseDto. Each of the four
 * request types has a matching ...AnswerDto. Ack, Ping and the RSSI request add no fields of their
 * own, and CloudProSignalDto carries one CloudProSignal.
 */
using System;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace FitAppBaseShared.CloudPro
{
    /// <summary>
    /// What every message between the fitting cloud hub and the phone carries: the contract version, the fitting
    /// session, the message's own id and, in answers, an error.
    /// </summary>
    public class CloudBaseDto
    {
        public int Version { get; set; } = 1;
        public Guid SessionId { get; set; }
        public Guid MessageId { get; set; }
        /// <summary>
        /// Unless set, this reads NoError, the enum's zero value, which is also named Init.
        /// </summary>
        public CloudProErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
    }

    public class AckMessageDto : CloudBaseDto
    {
    }

    public class PingMessageDto : CloudBaseDto
    {
    }

    public class IICSendFrameRequestDto : CloudBaseDto
    {
        public byte[] RequestData { get; set; }
        public Side Side { get; set; }
        public int ExpectedAnswerLength { get; set; }
    }

    public class IICSendFrameRequestAnswerDto : CloudBaseDto
    {
        public byte[] AnswerData { get; set; }
    }

    public class ConfirmationRequestDto : CloudBaseDto
    {
        public string HcpName { get; set; }
        public int Timeout { get; set; }
    }

    public class ConfirmationRequestAnswerDto : CloudBaseDto
    {
        public ConfirmationResult Result { get; set; }
    }

    public class RssiStrengthRequestDto : CloudBaseDto
    {
    }

    public class RssiStrengthRequestAnswerDto : CloudBaseDto
    {
        public int RssiLeft { get; set; }
        public int RssiRight { get; set; }
    }

    public enum CloudProSignal
    {
        /// <summary>
        /// The zero value, so a CloudProSignalDto whose SignalToExecute was never set carries
        /// Undefined.
        /// </summary>
        Undefined,
        ReconnectToHearingAids,
        EndFittingSession
    }

    public class CloudProSignalDto : CloudBaseDto
    {
        public CloudProSignal SignalToExecute { get; set; }
    }

    public class ConnectToHearingAidsRequestDto : CloudBaseDto
    {
        public int ConnectionRetries { get; set; }
        public int ConnectionTimeout { get; set; }
    }

    public class ConnectToHearingAidsRequestAnswerDto : CloudBaseDto
    {
        /// <summary>
        /// One flag per side, so an answer can report that only one of the two aids connected.
        /// </summary>
        public bool LeftHiConnected { get; set; }
        public bool RightHiConnected { get; set; }
    }
}
