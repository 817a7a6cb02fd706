/*
 * Presents an SDK add-in data collection as IAddinDataCollection and turns each SDK element it
 * returns into a new AddinDataAdapter. Lookup by position or by name, Add and typed enumeration
 * all wrap on every call, so two reads of the same entry give two distinct adapter objects over
 * one SDK record. Delete goes the other way and unwraps the adapter to pass the SDK record back.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;
    using global::System.Collections;
    using global::System.Collections.Generic;

    public class AddinDataCollectionAdapter : DomCollectionAdapter, IAddinDataCollection, IEnumerable<IAddinData>, IEnumerable
    {
        private global::Knx.Ets.Sdk.Project.AddinDataCollection m_addinDataCollection;
        
        public AddinDataCollectionAdapter(global::Knx.Ets.Sdk.Project.AddinDataCollection _addinDataCollection) : base(_addinDataCollection)
        {
            this.m_addinDataCollection = _addinDataCollection;
        }

        public IAddinData this[int index]
        {
            get
            {
                return new AddinDataAdapter(this.m_addinDataCollection[index]);
            }
        }

        /// <summary>
        /// The string overload looks up by name. Which entry matches, and what a missing name does,
        /// is left to the SDK collection.
        /// </summary>
        public IAddinData this[string name]
        {
            get
            {
                return new AddinDataAdapter(this.m_addinDataCollection[name]);
            }
        }

        public IProject Parent
        {
            get
            {
                return new ProjectAdapter(this.m_addinDataCollection.Parent);
            }
        }

        /// <summary>
        /// The SDK collection creates the entry, and the returned adapter wraps whatever it
        /// returns.
        /// </summary>
        public IAddinData Add(string name, byte[] data)
        {
            return new AddinDataAdapter(this.m_addinDataCollection.Add(name, data));
        }

        public void Delete(IAddinData addinData)
        {
            // The argument must be an AddinDataAdapter. Any other IAddinData implementation fails
            // this cast with InvalidCastException, and a null argument fails when RawObject is
            // read.
            global::Knx.Ets.Sdk.Project.AddinData rawAddinData = ((AddinDataAdapter)(addinData)).RawObject;
            this.m_addinDataCollection.Delete(rawAddinData);
        }

        public IEnumerator<IAddinData> GetEnumerator()
        {
            // Wraps lazily: each SDK element becomes an adapter only when the caller moves to it.
            IEnumerator<global::Knx.Ets.Sdk.Project.AddinData> enumerator = this.m_addinDataCollection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                global::Knx.Ets.Sdk.Project.AddinData currentObject = enumerator.Current;
                yield return new AddinDataAdapter(currentObject);
            }
        }
    
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_addinDataCollection.GetEnumerator();
        }
    }
}
