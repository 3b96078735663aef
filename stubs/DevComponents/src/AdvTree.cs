// Stand-in for DevComponents AdvTree: a tree of nodes with extra cells, shown by a plain WinForms TreeView (a node's cells follow its text).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DevComponents.AdvTree
{
    public enum eSelectionStyle
    {
        HighlightCells
    }

    /// <summary>Column width: a fixed size in pixels, or sized to the content.</summary>
    public class ColumnWidth
    {
        public int Absolute { get; set; }
        public bool AutoSize { get; set; }
        public bool AutoSizeMinHeader { get; set; }
    }

    public class ColumnHeader
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public int DisplayIndex { get; set; }
        public bool StretchToFill { get; set; }
        public ColumnWidth Width { get; } = new ColumnWidth();
    }

    public class NodeConnector
    {
        public Color LineColor { get; set; } = SystemColors.ControlText;
    }

    public class Cell
    {
        private string text = "";

        public string Name { get; set; }
        public ElementStyle StyleMouseOver { get; set; }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Owner?.Refresh();
            }
        }

        internal Node Owner { get; set; }
    }

    public class CellCollection : List<Cell>
    {
        private readonly Node owner;

        internal CellCollection(Node owner)
        {
            this.owner = owner;
        }

        public new void Add(Cell cell)
        {
            cell.Owner = owner;
            base.Add(cell);
            owner.Refresh();
        }
    }

    /// <summary>A TreeNode whose shown text is its own text followed by the texts of its cells.</summary>
    public class Node : TreeNode
    {
        private string text = "";

        public Node()
        {
            Cells = new CellCollection(this);
        }

        public CellCollection Cells { get; }

        public new string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Refresh();
            }
        }

        /// <summary>Expands or collapses the node.</summary>
        public bool Expanded
        {
            get { return IsExpanded; }
            set
            {
                expandedWanted = value;
                if (value)
                    Expand();
                else
                    Collapse();
            }
        }

        internal bool expandedWanted;

        internal void Refresh()
        {
            base.Text = string.Join("    ", new[] { text }.Concat(Cells.Select(c => c.Text)).Where(t => t.Length > 0));
        }
    }

    public class ElementStyleCollection : List<ElementStyle>
    {
    }

    public class AdvTree : TreeView, ISupportInitialize
    {
        private NodeConnector nodesConnector;
        private ElementStyle nodeStyle;

        public AdvTree()
        {
            HideSelection = false;
        }

        /// <summary>The component licence key of the original control; nothing here checks it.</summary>
        public string LicenseKey { get; set; }

        public bool MultiSelect { get; set; }

        /// <summary>The selected node (a TreeView selects one at a time).</summary>
        public List<Node> SelectedNodes
        {
            get { return SelectedNode is Node node ? new List<Node> { node } : new List<Node>(); }
        }
        public Color AlternateRowColor { get; set; }
        public eSelectionStyle SelectionBoxStyle { get; set; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ElementStyleCollection Styles { get; } = new ElementStyleCollection();

        /// <summary>The lines between nodes take the connector's colour.</summary>
        public NodeConnector NodesConnector
        {
            get { return nodesConnector; }
            set
            {
                nodesConnector = value;
                if (value != null)
                    LineColor = value.LineColor;
            }
        }

        /// <summary>Node texts take the style's text colour.</summary>
        public ElementStyle NodeStyle
        {
            get { return nodeStyle; }
            set
            {
                nodeStyle = value;
                if (value != null && !value.TextColor.IsEmpty)
                    ForeColor = value.TextColor;
            }
        }

        public void BeginInit()
        {
            BeginUpdate();
        }

        /// <summary>Ends the initialisation and expands the nodes that were marked Expanded before they were in the tree.</summary>
        public void EndInit()
        {
            EndUpdate();
            ExpandMarked(Nodes);
        }

        private static void ExpandMarked(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node is Node advNode && advNode.expandedWanted)
                    node.Expand();
                ExpandMarked(node.Nodes);
            }
        }
    }
}
