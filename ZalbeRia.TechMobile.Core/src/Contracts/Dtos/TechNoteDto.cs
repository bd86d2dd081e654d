/*
 * A progress note: its author, text and creation date, with the date held as a string.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class TechNoteDto
    {
        public string Author { get; set; }
        public string Note { get; set; }
        public string CreateDate { get; set; }
    }
}
