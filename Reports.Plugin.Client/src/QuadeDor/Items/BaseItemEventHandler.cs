namespace QuadeDor.Items
{
    public delegate void BaseItemEventHandler(object sender, BaseItemEventArgs e);
}
