/*
 * Holds the settings for one action: its name, a numeric fraction mode and a list of plugin
 * assemblies it depends on. The list is created empty by the constructor and only grows through
 * AddDependence, which keeps it free of duplicates.
 */
using System;
using System.Collections.Generic;

namespace TalviMex.Manager
{
    public class ActionContext : IDisposable
    {
        public ActionContext()
        {
            this.Dependences = new List<AssemblyInfo>();
        }

        private string _Action;
        private List<AssemblyInfo> _Dependences;
        private FractionsType _FractionsTypeNumeric;

        public string Action
        {
            get { return this._Action; }
            set { this._Action = value; }
        }

        public List<AssemblyInfo> Dependences
        {
            get { return this._Dependences; }
            private set { this._Dependences = value; }
        }

        public FractionsType FractionsTypeNumeric
        {
            get { return this._FractionsTypeNumeric; }
            set { this._FractionsTypeNumeric = value; }
        }

        #region Methods

        /// <summary>
        /// Contains uses the struct's field-by-field equality, so a second AssemblyInfo with the
        /// same title, description, author, version and guid is skipped.
        /// </summary>
        public void AddDependence(AssemblyInfo info)
        {
            if (!this.Dependences.Contains(info))
                this.Dependences.Add(info);
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Empty, so disposing the context has no effect on its state.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        #endregion
    }
}
