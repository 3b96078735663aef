namespace EvroLor.Controls
{
    partial class FormMsExchangeUserSelection
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMsExchangeUserSelection));
            this.imglResults = new System.Windows.Forms.ImageList(this.components);
            this.colUID = new DevComponents.AdvTree.ColumnHeader();
            this.colName = new DevComponents.AdvTree.ColumnHeader();
            this.colOrgUnit = new DevComponents.AdvTree.ColumnHeader();
            this.colEmail = new DevComponents.AdvTree.ColumnHeader();
            this.tlpEvroLorUserSelection = new System.Windows.Forms.TableLayoutPanel();
            this.lblSearchUser = new DevComponents.DotNetBar.LabelX();
            this.txtSearchUser = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.btnSearchUser = new DevComponents.DotNetBar.ButtonX();
            this.btnOK = new DevComponents.DotNetBar.ButtonX();
            this.btnClose = new DevComponents.DotNetBar.ButtonX();
            this.grpResults = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.tvResults = new DevComponents.AdvTree.AdvTree();
            this.ndOrganisation = new DevComponents.AdvTree.Node();
            this.ndUser = new DevComponents.AdvTree.Node();
            this.cellName = new DevComponents.AdvTree.Cell();
            this.cellOrgUnit = new DevComponents.AdvTree.Cell();
            this.cellEmail = new DevComponents.AdvTree.Cell();
            this.ncResults = new DevComponents.AdvTree.NodeConnector();
            this.esEvroLorUserSelection = new DevComponents.DotNetBar.ElementStyle();
            this.tlpEvroLorUserSelection.SuspendLayout();
            this.grpResults.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tvResults)).BeginInit();
            this.SuspendLayout();
            // 
            // imglResults
            // 
            this.imglResults.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglResults.ImageStream")));
            this.imglResults.TransparentColor = System.Drawing.Color.Transparent;
            this.imglResults.Images.SetKeyName(0, "imgOrganisation");
            this.imglResults.Images.SetKeyName(1, "imgOrganisationalUnit");
            this.imglResults.Images.SetKeyName(2, "imgUser");
            this.imglResults.Images.SetKeyName(3, "imgUserFem");
            // 
            // colUID
            // 
            this.colUID.DisplayIndex = 0;
            this.colUID.Name = "colUID";
            this.colUID.Text = "UID";
            this.colUID.Width.Absolute = 150;
            this.colUID.Width.AutoSize = true;
            this.colUID.Width.AutoSizeMinHeader = true;
            // 
            // colName
            // 
            this.colName.DisplayIndex = 1;
            this.colName.Name = "colName";
            this.colName.Text = "Name";
            this.colName.Width.Absolute = 150;
            this.colName.Width.AutoSize = true;
            this.colName.Width.AutoSizeMinHeader = true;
            // 
            // colOrgUnit
            // 
            this.colOrgUnit.DisplayIndex = 2;
            this.colOrgUnit.Name = "colOrgUnit";
            this.colOrgUnit.Text = "Organisatioal Unit";
            this.colOrgUnit.Width.Absolute = 150;
            this.colOrgUnit.Width.AutoSize = true;
            this.colOrgUnit.Width.AutoSizeMinHeader = true;
            // 
            // colEmail
            // 
            this.colEmail.DisplayIndex = 3;
            this.colEmail.Name = "colEmail";
            this.colEmail.StretchToFill = true;
            this.colEmail.Text = "Email";
            this.colEmail.Width.Absolute = 150;
            this.colEmail.Width.AutoSize = true;
            this.colEmail.Width.AutoSizeMinHeader = true;
            // 
            // tlpEvroLorUserSelection
            // 
            this.tlpEvroLorUserSelection.BackColor = System.Drawing.Color.Transparent;
            this.tlpEvroLorUserSelection.ColumnCount = 3;
            this.tlpEvroLorUserSelection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpEvroLorUserSelection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpEvroLorUserSelection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 95F));
            this.tlpEvroLorUserSelection.Controls.Add(this.lblSearchUser, 0, 0);
            this.tlpEvroLorUserSelection.Controls.Add(this.txtSearchUser, 1, 0);
            this.tlpEvroLorUserSelection.Controls.Add(this.btnSearchUser, 2, 0);
            this.tlpEvroLorUserSelection.Controls.Add(this.btnOK, 1, 2);
            this.tlpEvroLorUserSelection.Controls.Add(this.btnClose, 2, 2);
            this.tlpEvroLorUserSelection.Controls.Add(this.grpResults, 0, 1);
            this.tlpEvroLorUserSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpEvroLorUserSelection.Location = new System.Drawing.Point(0, 0);
            this.tlpEvroLorUserSelection.Name = "tlpEvroLorUserSelection";
            this.tlpEvroLorUserSelection.RowCount = 3;
            this.tlpEvroLorUserSelection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpEvroLorUserSelection.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpEvroLorUserSelection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpEvroLorUserSelection.Size = new System.Drawing.Size(566, 444);
            this.tlpEvroLorUserSelection.TabIndex = 2;
            // 
            // lblSearchUser
            // 
            this.lblSearchUser.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblSearchUser.AutoSize = true;
            this.lblSearchUser.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.lblSearchUser.Image = ((System.Drawing.Image)(resources.GetObject("lblSearchUser.Image")));
            this.lblSearchUser.Location = new System.Drawing.Point(3, 8);
            this.lblSearchUser.Name = "lblSearchUser";
            this.lblSearchUser.Size = new System.Drawing.Size(47, 20);
            this.lblSearchUser.TabIndex = 0;
            this.lblSearchUser.Text = "Filter";
            // 
            // txtSearchUser
            // 
            this.txtSearchUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearchUser.Border.Class = "TextBoxBorder";
            this.txtSearchUser.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtSearchUser.Location = new System.Drawing.Point(56, 8);
            this.txtSearchUser.Name = "txtSearchUser";
            this.txtSearchUser.Size = new System.Drawing.Size(412, 20);
            this.txtSearchUser.TabIndex = 1;
            // 
            // btnSearchUser
            // 
            this.btnSearchUser.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnSearchUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSearchUser.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btnSearchUser.Image = ((System.Drawing.Image)(resources.GetObject("btnSearchUser.Image")));
            this.btnSearchUser.Location = new System.Drawing.Point(474, 3);
            this.btnSearchUser.MaximumSize = new System.Drawing.Size(90, 30);
            this.btnSearchUser.MinimumSize = new System.Drawing.Size(90, 30);
            this.btnSearchUser.Name = "btnSearchUser";
            this.btnSearchUser.Size = new System.Drawing.Size(90, 30);
            this.btnSearchUser.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnSearchUser.TabIndex = 2;
            this.btnSearchUser.Text = "Search";
            // 
            // btnOK
            // 
            this.btnOK.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btnOK.Image = ((System.Drawing.Image)(resources.GetObject("btnOK.Image")));
            this.btnOK.Location = new System.Drawing.Point(378, 411);
            this.btnOK.MaximumSize = new System.Drawing.Size(90, 30);
            this.btnOK.MinimumSize = new System.Drawing.Size(90, 30);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 30);
            this.btnOK.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnClose
            // 
            this.btnClose.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnClose.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.Location = new System.Drawing.Point(474, 411);
            this.btnClose.MaximumSize = new System.Drawing.Size(90, 30);
            this.btnClose.MinimumSize = new System.Drawing.Size(90, 30);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(90, 30);
            this.btnClose.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // grpResults
            // 
            this.grpResults.CanvasColor = System.Drawing.SystemColors.Control;
            this.grpResults.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.tlpEvroLorUserSelection.SetColumnSpan(this.grpResults, 3);
            this.grpResults.Controls.Add(this.tvResults);
            this.grpResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpResults.Location = new System.Drawing.Point(3, 39);
            this.grpResults.Name = "grpResults";
            this.grpResults.Size = new System.Drawing.Size(560, 366);
            this.grpResults.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.grpResults.Style.BackColorGradientAngle = 90;
            this.grpResults.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.grpResults.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpResults.Style.BorderBottomWidth = 1;
            this.grpResults.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.grpResults.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpResults.Style.BorderLeftWidth = 1;
            this.grpResults.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpResults.Style.BorderRightWidth = 1;
            this.grpResults.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpResults.Style.BorderTopWidth = 1;
            this.grpResults.Style.CornerDiameter = 4;
            this.grpResults.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.grpResults.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.grpResults.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.grpResults.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.grpResults.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.grpResults.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.grpResults.TabIndex = 6;
            this.grpResults.Text = "Results";
            // 
            // tvResults
            // 
            this.tvResults.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.tvResults.AllowDrop = true;
            this.tvResults.AlternateRowColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.tvResults.BackColor = System.Drawing.SystemColors.Window;
            this.tvResults.BackgroundStyle.Class = "TreeBorderKey";
            this.tvResults.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.tvResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvResults.ImageList = this.imglResults;
            this.tvResults.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.tvResults.Location = new System.Drawing.Point(0, 0);
            this.tvResults.MultiSelect = true;
            this.tvResults.Name = "tvResults";
            this.tvResults.Nodes.AddRange(new DevComponents.AdvTree.Node[] {
            this.ndOrganisation});
            this.tvResults.NodesConnector = this.ncResults;
            this.tvResults.NodeStyle = this.esEvroLorUserSelection;
            this.tvResults.PathSeparator = ";";
            this.tvResults.SelectionBoxStyle = DevComponents.AdvTree.eSelectionStyle.HighlightCells;
            this.tvResults.Size = new System.Drawing.Size(554, 345);
            this.tvResults.Styles.Add(this.esEvroLorUserSelection);
            this.tvResults.TabIndex = 5;
            this.tvResults.Text = "advTree1";
            // 
            // ndOrganisation
            // 
            this.ndOrganisation.Expanded = true;
            this.ndOrganisation.ImageIndex = 0;
            this.ndOrganisation.Name = "ndOrganisation";
            this.ndOrganisation.Nodes.AddRange(new DevComponents.AdvTree.Node[] {
            this.ndUser});
            this.ndOrganisation.Text = "Organisation";
            // 
            // ndUser
            // 
            this.ndUser.Cells.Add(this.cellName);
            this.ndUser.Cells.Add(this.cellOrgUnit);
            this.ndUser.Cells.Add(this.cellEmail);
            this.ndUser.Expanded = true;
            this.ndUser.ImageIndex = 2;
            this.ndUser.Name = "ndUser";
            this.ndUser.Text = "00000001";
            // 
            // cellName
            // 
            this.cellName.Name = "cellName";
            this.cellName.StyleMouseOver = null;
            this.cellName.Text = "Musterman, Max";
            // 
            // cellOrgUnit
            // 
            this.cellOrgUnit.Name = "cellOrgUnit";
            this.cellOrgUnit.StyleMouseOver = null;
            this.cellOrgUnit.Text = "Management";
            // 
            // cellEmail
            // 
            this.cellEmail.Name = "cellEmail";
            this.cellEmail.StyleMouseOver = null;
            this.cellEmail.Text = "user@sample.example";
            // 
            // ncResults
            // 
            this.ncResults.LineColor = System.Drawing.SystemColors.ControlText;
            // 
            // esEvroLorUserSelection
            // 
            this.esEvroLorUserSelection.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.esEvroLorUserSelection.Name = "esEvroLorUserSelection";
            this.esEvroLorUserSelection.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // FormMsExchangeUserSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(566, 444);
            this.ControlBox = false;
            this.Controls.Add(this.tlpEvroLorUserSelection);
            this.EnableGlass = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormMsExchangeUserSelection";
            this.Text = "Microsoft Exchange User Selection";
            this.tlpEvroLorUserSelection.ResumeLayout(false);
            this.tlpEvroLorUserSelection.PerformLayout();
            this.grpResults.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tvResults)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Microsoft.Exchange.WebServices.Data.ExchangeService _service;
        internal System.Windows.Forms.ImageList imglResults;
        internal DevComponents.AdvTree.ColumnHeader colUID;
        internal DevComponents.AdvTree.ColumnHeader colName;
        internal DevComponents.AdvTree.ColumnHeader colOrgUnit;
        internal DevComponents.AdvTree.ColumnHeader colEmail;
        private System.Windows.Forms.TableLayoutPanel tlpEvroLorUserSelection;
        private DevComponents.DotNetBar.LabelX lblSearchUser;
        private DevComponents.DotNetBar.Controls.TextBoxX txtSearchUser;
        private DevComponents.DotNetBar.ButtonX btnSearchUser;
        internal DevComponents.DotNetBar.ButtonX btnOK;
        internal DevComponents.DotNetBar.ButtonX btnClose;
        private DevComponents.DotNetBar.Controls.GroupPanel grpResults;
        private DevComponents.AdvTree.AdvTree tvResults;
        private DevComponents.AdvTree.Node ndOrganisation;
        internal DevComponents.AdvTree.Node ndUser;
        internal DevComponents.AdvTree.Cell cellName;
        internal DevComponents.AdvTree.Cell cellOrgUnit;
        internal DevComponents.AdvTree.Cell cellEmail;
        private DevComponents.AdvTree.NodeConnector ncResults;
        private DevComponents.DotNetBar.ElementStyle esEvroLorUserSelection;
    }
}
