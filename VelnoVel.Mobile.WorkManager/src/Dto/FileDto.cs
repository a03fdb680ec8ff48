/*
 * Names one file sent in InsertWorkOrderDto.Files, with its temporary name and a restriction flag.
 */
namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class FileDto
    {
        public string FileName { get; set; }

        public bool IsRestricted { get; set; }

        public string TempFileName { get; set; }
    }
}
