/*
 * Holds the options for configuring an order as plain read-write properties, each backed by a
 * private field with no validation or change notification. The DisplayName attributes give the
 * Russian captions that tools reading System.ComponentModel metadata, such as a property grid,
 * show instead of the property names.
 */
using System.ComponentModel;

namespace Proizvodstvo.Plugin.Client
{
    public class ConfigureZakazSettings
    {
        [DisplayName("Пересоздать партии")]
        public bool RecreatePartias
        {
            get { return recreatePartias; }
            set { recreatePartias = value; }
        }

        [DisplayName("Обновить количество в партиях")]
        public bool RecreatePartiasKolvo
        {
            get { return recreatePartiasKolvo; }
            set { recreatePartiasKolvo = value; }
        }

        [DisplayName("Показывать сообщения о ошибках")]
        public bool ShowMessages
        {
            get { return showMessages; }
            set { showMessages = value; }
        }

        [DisplayName("Одна партия на всю продукцию")]
        public bool OnePartiaZakaz
        {
            get { return onePartiaZakaz; }
            set { onePartiaZakaz = value; }
        }

        /// <summary>
        /// Any int is stored unchanged, including zero and negative values, and nothing here ties
        /// it to the batch flags above.
        /// </summary>
        [DisplayName("Количество")]
        public int Kolvo
        {
            get { return kolvo; }
            set { kolvo = value; }
        }

        /// <summary>
        /// Carries no DisplayName, so metadata readers show the property name itself as its
        /// caption.
        /// </summary>
        public bool UpdateIzdelieWhenConfigureZakaz { get => updateIzdelieWhenConfigureZakaz; set => updateIzdelieWhenConfigureZakaz = value; }

        private bool updateIzdelieWhenConfigureZakaz = false;
        private bool recreatePartias = false;
        private bool recreatePartiasKolvo = false;
        /// <summary>
        /// A new instance starts with one batch for the whole order, messages off, and quantity
        /// zero.
        /// </summary>
        private bool onePartiaZakaz = true;
        private bool showMessages = false;
        private int kolvo = 0;
    }
}
