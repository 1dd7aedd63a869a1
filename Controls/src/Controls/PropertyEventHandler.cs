namespace Calculation.Controls
{
    /// <summary>
    /// Обработчик события на операции обработки свойств
    /// </summary>
    public delegate void PropertyEventHandler(object sender, PropertyEventArgs e);
}
