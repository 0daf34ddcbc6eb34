/*
 * Array-backed list that keeps a logical Count separate from the array length. It raises
 * ItemsChanged after Add, AddRange, InsertInto, RemoveRange and Clear, but not after indexer
 * writes, Pop or MakeFirst. When Add or InsertInto runs out of room, the array grows by exactly
 * one slot, so each append to a full array copies it. The constructor calls Clear, so items starts
 * as a one-slot array.
 */
using System;

namespace TalviMex.Manager
{
    public class Collection<T>
    {
        public Collection()
        {
            this.Clear();
        }

        #region Variables

        /// <summary>
        /// Only the first Count slots are live; later slots may hold stale values.
        /// </summary>
        protected T[] items;
        
        private EventHandler _ItemsChanged;
        private int _Count;

        #endregion

        #region Events

        public event EventHandler ItemsChanged
        {
            add
            {
                this._ItemsChanged += value;
            }
            remove
            {
                this._ItemsChanged -= value;
            }
        }

        #endregion

        #region Properties

        public int Count
        {
            get { return this._Count;}
        }

        /// <summary>
        /// Bounds are those of the array, not Count.
        /// </summary>
        public T this[int index]
        {
            get { return this.items[index]; }
            set { this.items[index] = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: Count 3 in a length-3 array. Count becomes 4, which exceeds 3, so a length-4
        /// array is built, slots 0 to 2 are copied and the value goes in slot 3. The method returns
        /// 3, the new item's index.
        /// </summary>
        public int Add(T value)
        {
            this._Count++;
            if (this._Count > this.items.Length)
            {
                T[] newItems = new T[this._Count];
                for (int i = this._Count - 2; i >= 0; i--)
                    newItems[i] = this.items[i];
                newItems[this._Count - 1] = value;
                this.items = newItems;
            }
            else
                this.items[this._Count - 1] = value;

            if (this._ItemsChanged != null)
                this._ItemsChanged(this, null);

            return this._Count - 1;
        }
        public void AddRange(T[] Items)
        {
            if (Items == null)
                return;

            if (this.items == null)
            {
                this.items = Items;
            }
            else
            {
                // Grows to exactly Count plus the added length, copying the live items first and
                // then the new ones.
                if (this._Count + Items.Length > this.items.Length)
                {
                    T[] newItems = new T[this._Count + Items.Length];

                    int index = 0;
                    for (int i = 0; i < this._Count; i++)
                        newItems[index++] = this.items[i];
                    for (int i = 0; i < Items.Length; i++)
                        newItems[index++] = Items[i];

                    this.items = newItems;
                }
                else
                {
                    int startIndex = this._Count;
                    for (int i = 0; i < Items.Length; i++)
                        this.items[startIndex++] = Items[i];
                }
                
                this._Count += Items.Length;
            }

            if (this._ItemsChanged != null)
                this._ItemsChanged(this, null);
        }
        /// <summary>
        /// The index must lie between 0 and Count. The item lands there and later items move right
        /// by one.
        /// </summary>
        public int InsertInto(int index, T item)
        {
            this._Count++;
            if (this._Count > this.items.Length)
            {
                T[] newItems = new T[this._Count];
                for (int i = 0; i < index; i++)
                    newItems[i] = this.items[i];
                newItems[index] = item;
                // Example: inserting x at 1 into [a,b] gives a at 0, x at 1 and b at 2.
                for (int i = index; i < this._Count - 1; i++)
                     newItems[i + 1] = this.items[i];
                this.items = newItems;
            }
            else
            {
                // Shifting from the end downward moves each item before its slot is overwritten.
                for (int i = this._Count - 1; i > index; i--)
                    this.items[i] = this.items[i - 1];
                this.items[index] = item;
            }
            if (this._ItemsChanged != null)
                this._ItemsChanged(this, null);
            return index;
        }
        /// <summary>
        /// Matches by reference identity only and removes the first match. It returns that match's
        /// former index, or -1 if none matches.
        /// </summary>
        public int Remove(T obj)
        {
            for (int i = 0; i < this._Count; i++)
            {
                if (object.ReferenceEquals(this.items[i], obj))
                {
                    this.RemoveRange(i, 1);
                    return i;
                }
            }
            return -1;
        }
        public void RemoveAt(int index)
        {
            this.RemoveRange(index, 1);
        }
        /// <summary>
        /// Count drops first. Whenever noCount is at least 1, the new Count fits the first branch,
        /// which copies into an array one slot shorter and skips noCount items at index. Example:
        /// [a,b,c,d] with RemoveRange(1,2) gives Count 2 and [a,d,default].
        /// </summary>
        public void RemoveRange(int index, int noCount)
        {
            this._Count -= noCount;
            if (this._Count <= this.items.Length - 1)
            {
                T[] newItems = new T[this.items.Length - 1];
                int deleteCount = 0;
                for (int i = 0; i < this._Count; i++)
                {
                    if (i == index)
                        deleteCount = noCount;
                    newItems[i] = this.items[i + deleteCount];
                }
                this.items = newItems;
            }
            else
            {
                for (int i = index; i < this._Count; i++)
                    this.items[i] = this.items[i + noCount];
            }
            if (this._ItemsChanged != null)
                this._ItemsChanged(this, null);
        }        
        /// <summary>
        /// Returns the last live item without clearing its slot or raising ItemsChanged. It throws
        /// when the list is empty.
        /// </summary>
        public T Pop()
        {            
            if (this._Count > 0)
            {
                this._Count--;
                return this.items[this._Count];
            }
            else
                throw new IndexOutOfRangeException();
        }
        /// <summary>
        /// Replaces the array rather than clearing it, so the list drops back to a single slot.
        /// </summary>
        public void Clear()
        {
            this.items = new T[1];
            this._Count = 0;
            if (this._ItemsChanged != null)
                this._ItemsChanged(this, null);
        }
        public virtual T[] ToArray()
        {
            T[] data = new T[this._Count];
            for (int i = 0; i < this._Count; i++)
                data[i] = this.items[i];
            return data;
        }
        /// <summary>
        /// Moves the item at index to slot 0 and shifts the items before it up by one. Count is
        /// unchanged and no event is raised.
        /// </summary>
        public void MakeFirst(int index)
        {
            T data = this.items[index];
            for (int i = index; i > 0; i--)
                this.items[i] = this.items[i - 1];
            this.items[0] = data;
        }

        #endregion
    }
}
