/*
 * Records a work start: GPS position, start time, free-text reason, an optional preconfigured
 * reason server id and optional barcode input method.
 */
using VelnoVel.Mobile.WorkManager.Models;
using System;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class StartDto
    {
        public string GpsPosition { get; set; }
        public string Reason { get; set; }
        public DateTime WorkStartedOn { get; set; }
        public long? PreconfiguredReasonServerId { get; set; }
        public BarcodeInputMethodType? BarcodeInputMethod { get; set; }
    }
}
