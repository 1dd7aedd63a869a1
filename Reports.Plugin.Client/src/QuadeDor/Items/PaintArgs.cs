using System.Drawing;

namespace QuadeDor.Items
{
    /// <summary>
    /// Аргументы при отображении объекта
    /// </summary>
    public class PaintArgs
    {            
	    private GraphicCache cache;
        private Graphics gr;
        private PaintMode paintMode;
        /// <summary>
        /// Content is the default until the constructor sets the layout type.
        /// </summary>
        private LayoutType layoutType = LayoutType.Content;

        /// <param name="g">Среда вывода</param>
        public PaintArgs(Graphics g, GraphicCache c, PaintMode paintMode, LayoutType layoutType) {            
            // PaintMode decides for example whether items with Print off are skipped when
            // printing.
            cache = c;
            gr = g;
            this.PaintMode = paintMode;
            this.layoutType = layoutType;
        }

        public GraphicCache Cache {
            get { return cache; }
            set { cache = value; }
        }

        /// <summary>
        /// Графическая среда для перерисовки
        /// </summary>
        public Graphics Graphics
        {
            get { return gr; }
            set { gr = value; }
        }

        /// <summary>
        /// Для чего нужно отображение: для печати на принтер или показа компонентов для редактирования
        /// </summary>
        public PaintMode PaintMode {
            get { return paintMode; }
            set { paintMode = value; }
        }

        /// <summary>
        /// Что и как отображается
        /// </summary>
        public LayoutType LayoutType {
            get { return layoutType; }
            set { layoutType = value; }
        }
    }
}
