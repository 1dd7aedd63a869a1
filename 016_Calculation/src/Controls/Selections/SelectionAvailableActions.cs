namespace Controls.Selections
{
    /// <summary> Устанавливает флаги доп. действий с выделениями </summary>
    public class SelectionAvailableActions
    {
    }
}
