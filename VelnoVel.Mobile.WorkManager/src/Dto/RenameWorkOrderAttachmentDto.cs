/*
 * Sends an attachment's new file name together with its version number.
 */
using System;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class RenameWorkOrderAttachmentDto
    {
        public string FileName { get; set; }

        public int Version { get; set; }
    }
}
