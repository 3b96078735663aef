/*
 * Adds to a List of Exchange Web Services folders a linear lookup by folder id.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;

namespace QuavaTor.Core
{
    public class ExchangeFolderList : List<Folder>
    {
        /// <summary>
        /// Returns the first folder whose Id equals the argument, or null if none does. Every
        /// folder in the list must have a non-null Id.
        /// </summary>
        public Folder GetFolderByID(FolderId id)
        {
            Folder folder = null;

            foreach (Folder fold in this)
            {
                if (fold.Id.Equals(id))
                {
                    folder = fold;
                    break;
                }
            }

            return folder;
        }
    }
}
