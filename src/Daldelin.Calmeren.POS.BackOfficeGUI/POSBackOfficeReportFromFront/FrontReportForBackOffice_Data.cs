namespace POSBackOfficeReportFromFront
{
    /// <summary>
    /// One line of a report from the front: text at the left, centre and right ("" when unused).
    /// </summary>
    public class FrontReportForBackOffice_Data
    {
        /// <summary>
        /// Defaults to "", so an unset column prints or joins as empty text rather than null.
        /// </summary>
        public string LeftText { get; set; } = "";
        public string CenterText { get; set; } = "";
        public string RightText { get; set; } = "";
        public bool IsHeader { get; set; }
        public bool IsBold { get; set; }
        public bool IsUnderLine { get; set; }
    }
}
