using System;
using System.Collections.Generic;

namespace TalviMex.Manager
{
    /// <summary>
    /// Represents defined variables and functions; it is the context the engines evaluate in
    /// </summary>
    public class Store : ActionContext
    {
        private List<AssemblyInfo> dependences;
        private List<Definition> shared;
        private List<Definition> local;

        private OptimizationType optimize;

        /// <summary>
        /// Represents common sense about this store definitions
        /// </summary>
        public Definition this[int index]
        {
            get
            {
                return shared[index];
            }
        }

        /// <summary>
        /// Represents count of common sense about this store definitions
        /// </summary>
        public int Count
        {
            get
            {
                return shared.Count;
            }
        }

        /// <summary>
        /// Represents all dependences of this store
        /// </summary>
        public List<AssemblyInfo> Dependences
        {
            get
            {
                return dependences;
            }
        }

        /// <summary>
        /// Represents store contains all variables and functions
        /// </summary>
        public List<Definition> Shared
        {
            get
            {
                return shared;
            }
        }

        /// <summary>
        /// Represents store contains local variables and functions
        /// </summary>
        public List<Definition> Local
        {
            get
            {
                return local;
            }
        }

        /// <summary>
        /// Represents actual optimization type of this definitions for worksheet
        /// </summary>
        public OptimizationType Optimize
        {
            get
            {
                return optimize;
            }
            set
            {
                optimize = value;
            }
        }

        /// <summary>
        /// Constructor of store
        /// </summary>
        public Store()
        {
            dependences = base.Dependences;
            shared = new List<Definition>();
            local = new List<Definition>();
            optimize = GlobalParams.DefinitionOptimization;
        }

        /// <summary>
        /// Adds/changes definition of variable of function o store
        /// </summary>
        /// <param name="name">name of variable or functions</param>
        /// <param name="answer">expression wich defines variable or function</param>
        /// <param name="variables">variables of function - must be null for variable</param>
        public void AddDefinition(string name, Term[] answer, Term[] variables)
        {
            bool replace = false;

            /*
             * find in shared store and change it if must be optimized
             */

            for (int i = shared.Count - 1; i >= 0; i--) // if we define more (firstly) for optimization
                if (name == shared[i].Name)
                    if ((!shared[i].IsFunction && variables == null) || (shared[i].IsFunction && variables != null && variables.Length == shared[i].Variables.Length))
                    {
                        if (shared[i].IsTerminator)
                            break;
                        else
                        {
                            shared[i].Answer = answer;
                            replace = true;
                        }
                        break;
                    }

            if (!replace) // else if not found
                shared.Add(new Definition(name, answer, variables));

            /*
             * find in local store and change it
             */

            replace = false;

            for (int i = local.Count - 1; i >= 0; i--) // if we define more (firstly) for optimization
                if (name == local[i].Name)
                    if ((!local[i].IsFunction && variables == null) || (local[i].IsFunction && variables != null && variables.Length == local[i].Variables.Length))
                    {
                        if (local[i].IsTerminator)
                            break;
                        else
                        {
                            local[i].Answer = answer;
                            replace = true;
                        }
                        break;
                    }

            if (!replace) // else if not found
                local.Add(new Definition(name, answer, variables));
        }

        /// <summary>
        /// Adds/changes definition of variable of function o store
        /// </summary>
        /// <param name="term">term wich shoud be added</param>
        public void AddTerminator(Term term)
        {
            shared.Add(new Definition(term.Text, null, term.ChildCount == 0 ? null : new Term[term.ChildCount]));
        }

        /// <summary>
        /// Finds the latest definition of a variable (ChildCount 0) or a function with as many variables as term's children
        /// </summary>
        /// <param name="term">term to find</param>
        /// <param name="index">its index in this store, -1 if not found</param>
        public bool Contains(Term term, out int index)
        {
            for (index = shared.Count - 1; index >= 0; index--)
                if (shared[index].Name == term.Text && (term.ChildCount == 0 ? !shared[index].IsFunction : shared[index].IsFunction && shared[index].Variables.Length == term.ChildCount))
                    return true;
            return false;
        }

        /// <summary>
        /// Removes variable or function from common sense about this store definitions
        /// </summary>
        /// <param name="index">remove it</param>
        public void RemoveAt(int index)
        {
            shared.RemoveAt(index);
        }

        /// <summary>
        /// Removes variables or functions from common sense about this store definitions
        /// </summary>
        /// <param name="index">begin</param>
        /// <param name="count">count</param>
        public void RemoveRange(int index, int count)
        {
            shared.RemoveRange(index, count);
        }

        /// <summary>
        /// Adds dependences
        /// </summary>
        /// <param name="info">store into disctionary</param>
        public void AddDependence(AssemblyInfo info)
        {
            if (!dependences.Contains(info))
                dependences.Add(info);
        }
    }
}
