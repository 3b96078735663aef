// Stand-in for the EWS Managed API: item and folder views (page sizes) and the results of a search.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ItemView
    {
        public ItemView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }

        /// <summary>The extended properties the found items carry; without it they carry all of theirs.</summary>
        public PropertySet PropertySet { get; set; }
    }

    public class FolderView
    {
        public FolderView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
    }

    public class FindItemsResults<TItem> : IEnumerable<TItem> where TItem : Item
    {
        internal FindItemsResults(IList<TItem> items)
        {
            Items = new Collection<TItem>(items);
        }

        public Collection<TItem> Items { get; }

        public IEnumerator<TItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class FindFoldersResults : IEnumerable<Folder>
    {
        private readonly List<Folder> folders;

        internal FindFoldersResults(List<Folder> folders, int totalCount)
        {
            this.folders = folders;
            TotalCount = totalCount;
        }

        /// <summary>How many folders matched, including those beyond the view's page size.</summary>
        public int TotalCount { get; }

        public IEnumerator<Folder> GetEnumerator()
        {
            return folders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
