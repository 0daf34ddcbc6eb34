using System;
namespace TalviMex.Handheld
{
    #region InsertArgs
    /// <summary>
    /// Fasst Objekteigenschaften aus dem Deszendent-Objekten zusammen,um das einheitliche überreichen 
    /// von Daten an Superdinatobjekte zu ermöglichen.
    /// </summary>
    public class InsertArgs : EventArgs
    {
        /// <summary>
        /// Symbol, das beim Einfügen übernommen wird.
        /// </summary>
        private string text;
        #region Properties
        /// <summary>
        /// Symbol, das beim Einfügen übernommen wird.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        } 
        #endregion

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="text">Symbol, das eingefügt wird.</param>
        public InsertArgs(string text)
        {
            this.text = text;
        }
    } 
    #endregion
}
