namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// Time on site beyond the expected duration, sent with the check-out.
    /// </summary>
    public class OverageDto
    {
        public int Duration { get; set; }
        public string Description { get; set; }
        public string Reason { get; set; }
    }
}
