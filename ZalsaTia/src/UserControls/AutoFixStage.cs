namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Where an automatic fix run stands when the analysis is started again.
    /// </summary>
    public enum AutoFixStage { None, Done }
}
