/*
 * Immutable record of one signature: the signed graph row, the signer row, the signing time and
 * whether the signature is still actual. All four are set once in the constructor and exposed
 * read-only.
 */
using System;

namespace Calculation.Database
{
    /// <summary>
    ///     Класс, представляющий информацию о подписи
    /// </summary>
    public class Sign
    {
        private DateTime time;
        private Row signedGraph = null;
        private Row signer = null;
        /// <summary>
        /// The false default is always overwritten by the constructor.
        /// </summary>
        private bool actual = false;

        public Sign(Row graphP, Row signerP, DateTime timeP, bool actualP)
        {
            signedGraph = graphP;
            signer = signerP;
            time = timeP;
            actual = actualP;
        }

        /// <summary>
        ///     Графа для подписи
        /// </summary>
        public Row SignedGraph
        {
            get { return signedGraph; }
        }

        /// <summary>
        ///     Подписывающий
        /// </summary>
        public Row Signer
        {
            get { return signer; }
        }

        /// <summary>
        ///     Время подписи
        /// </summary>
        public DateTime Time
        {
            get { return time; }
        }

        /// <summary>
        ///     Актуальномть подписи
        /// </summary>
        public bool IsActual
        {
            get { return actual; }
        }

        public string ActualState
        {
            // Display text for IsActual, in Russian words for actual or not actual.
            get { return actual ? "Актуальная" : "Не актуальная"; }
        }

    }
}
