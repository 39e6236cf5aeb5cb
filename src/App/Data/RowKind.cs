namespace App.Data
{
    /// <summary>How much a row weighs: the risk of a tweak, the severity of a piece of advice.</summary>
    public enum RowKind
    {
        Low,
        Medium,
        High
    }
}
