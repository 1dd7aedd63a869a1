// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.
// CommonImageSourceProvider (Actipro SyntaxEditor for WPF): names a built-in icon; the stand-in has no
// icon pictures.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CommonImageSourceProvider : IImageSourceProvider
    {
        private readonly CommonImage image;

        public CommonImageSourceProvider(CommonImage image)
        {
            this.image = image;
        }
    }
}
