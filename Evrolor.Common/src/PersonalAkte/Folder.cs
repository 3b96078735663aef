using System.Collections.Generic;

namespace Evrolor.Common.PersonalAkte
{
    /// <summary>
    /// A folder of the personnel files. The roots of the shared and of the individual tree are
    /// kept once for the program.
    /// </summary>
    public class Folder
    {
        public static Folder GemeinsamFolder { get; set; }

        public static Folder IndividualFolder { get; set; }

        public int FolderId { get; set; }

        public string Name { get; set; }

        public FolderTyp Typ { get; set; }

        /// <summary>
        /// Null for the root of a tree.
        /// </summary>
        public int? ParentId { get; set; }

        public Folder ParentFolder { get; set; }

        public List<Folder> ChildFolders { get; } = new List<Folder>();

        /// <summary>
        /// The documents filed in the folder, by name.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> Listakte { get; } = new System.Collections.ObjectModel.ObservableCollection<string>();
    }
}
