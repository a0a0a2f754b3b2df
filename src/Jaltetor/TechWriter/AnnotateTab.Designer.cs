using System;
using System.Drawing;
using System.Windows.Forms;
using Jaltetor.TechWriter.XmlEditor;
namespace Jaltetor.TechWriter {
    using System.Resources;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    
    
    partial class AnnotateTab {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox mAnnotationsBox;
        private XmlEditorControl mXmlEditor;
        private System.Windows.Forms.GroupBox mContentsBox;
        private System.Windows.Forms.TreeView mContentsTree;
        private System.Windows.Forms.ImageList mImageList;
        private System.Windows.Forms.Label mContentsLabel;
        private System.Windows.Forms.SplitContainer mAnnotationSplitContainer;
        private ContextMenuStrip mEditorContextMenu;
        private ToolStripMenuItem cutToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem insertToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem insertColumnsToolStripMenuItem;
        private ToolStripMenuItem insertColumnsToTheRightToolStripMenuItem;
        private ToolStripMenuItem insertRowsAboveToolStripMenuItem;
        private ToolStripMenuItem insertRowsBelowToolStripMenuItem;
        private ToolStripMenuItem tableToolStripMenuItem;
        private ToolStripMenuItem columnToolStripMenuItem;
        private ToolStripMenuItem rowsToolStripMenuItem;
        private ToolStripMenuItem tablePropertiesToolStripMenuItem;
        private ToolStripMenuItem imagePropertiesToolStripMenuItem;
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnnotateTab));
            this.mAnnotationsBox = new System.Windows.Forms.GroupBox();
            this.mEditorContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertColumnsToTheRightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertRowsAboveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertRowsBelowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.columnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.tablePropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imagePropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mContentsBox = new System.Windows.Forms.GroupBox();
            this.mContentsTree = new System.Windows.Forms.TreeView();
            this.mImageList = new System.Windows.Forms.ImageList(this.components);
            this.mContentsLabel = new System.Windows.Forms.Label();
            this.mAnnotationSplitContainer = new System.Windows.Forms.SplitContainer();
            this.mXmlEditor = new XmlEditorControl();
            this.mAnnotationsBox.SuspendLayout();
            this.mEditorContextMenu.SuspendLayout();
            this.mContentsBox.SuspendLayout();
            this.mAnnotationSplitContainer.Panel1.SuspendLayout();
            this.mAnnotationSplitContainer.Panel2.SuspendLayout();
            this.mAnnotationSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // mAnnotationsBox
            // 
            this.mAnnotationsBox.Controls.Add(this.mXmlEditor);
            this.mAnnotationsBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mAnnotationsBox.Location = new System.Drawing.Point(0, 0);
            this.mAnnotationsBox.Name = "mAnnotationsBox";
            this.mAnnotationsBox.Size = new System.Drawing.Size(396, 400);
            this.mAnnotationsBox.TabIndex = 24;
            this.mAnnotationsBox.TabStop = false;
            this.mAnnotationsBox.Text = "Annotations";
            // 
            // mEditorContextMenu
            // 
            this.mEditorContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripMenuItem1,
            this.insertToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.toolStripMenuItem2,
            this.tablePropertiesToolStripMenuItem,
            this.imagePropertiesToolStripMenuItem});
            this.mEditorContextMenu.Name = "mEditorContextMenu";
            this.mEditorContextMenu.Size = new System.Drawing.Size(173, 170);
            this.mEditorContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.mEditorContextMenu_Opening);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.cut;
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.copy;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.paste;
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(169, 6);
            // 
            // insertToolStripMenuItem
            // 
            this.insertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertColumnsToolStripMenuItem,
            this.insertColumnsToTheRightToolStripMenuItem,
            this.insertRowsAboveToolStripMenuItem,
            this.insertRowsBelowToolStripMenuItem});
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            this.insertToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.insertToolStripMenuItem.Text = "Insert";
            // 
            // insertColumnsToolStripMenuItem
            // 
            this.insertColumnsToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.column_add_before;
            this.insertColumnsToolStripMenuItem.Name = "insertColumnsToolStripMenuItem";
            this.insertColumnsToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.insertColumnsToolStripMenuItem.Text = "Insert Columns to the Left";
            this.insertColumnsToolStripMenuItem.Click += new System.EventHandler(this.insertColumnsToolStripMenuItem_Click);
            // 
            // insertColumnsToTheRightToolStripMenuItem
            // 
            this.insertColumnsToTheRightToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.column_add_after;
            this.insertColumnsToTheRightToolStripMenuItem.Name = "insertColumnsToTheRightToolStripMenuItem";
            this.insertColumnsToTheRightToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.insertColumnsToTheRightToolStripMenuItem.Text = "Insert Columns to the Right";
            this.insertColumnsToTheRightToolStripMenuItem.Click += new System.EventHandler(this.insertColumnsToTheRightToolStripMenuItem_Click);
            // 
            // insertRowsAboveToolStripMenuItem
            // 
            this.insertRowsAboveToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.row_add_before;
            this.insertRowsAboveToolStripMenuItem.Name = "insertRowsAboveToolStripMenuItem";
            this.insertRowsAboveToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.insertRowsAboveToolStripMenuItem.Text = "Insert Rows Above";
            this.insertRowsAboveToolStripMenuItem.Click += new System.EventHandler(this.insertRowsAboveToolStripMenuItem_Click);
            // 
            // insertRowsBelowToolStripMenuItem
            // 
            this.insertRowsBelowToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.row_add_after;
            this.insertRowsBelowToolStripMenuItem.Name = "insertRowsBelowToolStripMenuItem";
            this.insertRowsBelowToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.insertRowsBelowToolStripMenuItem.Text = "Insert Rows Below";
            this.insertRowsBelowToolStripMenuItem.Click += new System.EventHandler(this.insertRowsBelowToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tableToolStripMenuItem,
            this.columnToolStripMenuItem,
            this.rowsToolStripMenuItem});
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            // 
            // tableToolStripMenuItem
            // 
            this.tableToolStripMenuItem.Name = "tableToolStripMenuItem";
            this.tableToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.tableToolStripMenuItem.Text = "Table";
            this.tableToolStripMenuItem.Click += new System.EventHandler(this.tableToolStripMenuItem_Click);
            // 
            // columnToolStripMenuItem
            // 
            this.columnToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.column_delete;
            this.columnToolStripMenuItem.Name = "columnToolStripMenuItem";
            this.columnToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.columnToolStripMenuItem.Text = "Column";
            this.columnToolStripMenuItem.Click += new System.EventHandler(this.columnToolStripMenuItem_Click);
            // 
            // rowsToolStripMenuItem
            // 
            this.rowsToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.row_delete;
            this.rowsToolStripMenuItem.Name = "rowsToolStripMenuItem";
            this.rowsToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.rowsToolStripMenuItem.Text = "Rows";
            this.rowsToolStripMenuItem.Click += new System.EventHandler(this.rowsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(169, 6);
            // 
            // tablePropertiesToolStripMenuItem
            // 
            this.tablePropertiesToolStripMenuItem.Image = global::Jaltetor.TechWriter.Properties.Resources.table_edit;
            this.tablePropertiesToolStripMenuItem.Name = "tablePropertiesToolStripMenuItem";
            this.tablePropertiesToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.tablePropertiesToolStripMenuItem.Text = "Table Properties...";
            this.tablePropertiesToolStripMenuItem.Click += new System.EventHandler(this.tablePropertiesToolStripMenuItem_Click);
            // 
            // imagePropertiesToolStripMenuItem
            // 
            this.imagePropertiesToolStripMenuItem.Name = "imagePropertiesToolStripMenuItem";
            this.imagePropertiesToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.imagePropertiesToolStripMenuItem.Text = "Image Properties...";
            this.imagePropertiesToolStripMenuItem.Click += new System.EventHandler(this.imagePropertiesToolStripMenuItem_Click);
            // 
            // mContentsBox
            // 
            this.mContentsBox.Controls.Add(this.mContentsTree);
            this.mContentsBox.Controls.Add(this.mContentsLabel);
            this.mContentsBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mContentsBox.Location = new System.Drawing.Point(0, 0);
            this.mContentsBox.Name = "mContentsBox";
            this.mContentsBox.Padding = new System.Windows.Forms.Padding(6, 3, 6, 6);
            this.mContentsBox.Size = new System.Drawing.Size(240, 400);
            this.mContentsBox.TabIndex = 23;
            this.mContentsBox.TabStop = false;
            this.mContentsBox.Text = "Annotation View";
            // 
            // mContentsTree
            // 
            this.mContentsTree.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.mContentsTree.HideSelection = false;
            this.mContentsTree.ImageIndex = 0;
            this.mContentsTree.ImageList = this.mImageList;
            this.mContentsTree.Location = new System.Drawing.Point(6, 47);
            this.mContentsTree.Name = "mContentsTree";
            this.mContentsTree.SelectedImageIndex = 0;
            this.mContentsTree.Size = new System.Drawing.Size(228, 347);
            this.mContentsTree.TabIndex = 1;
            this.mContentsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mContentsTree_AfterSelect);
            // 
            // mImageList
            // 
            this.mImageList.Images.AddStrip(new System.Drawing.Bitmap(typeof(AnnotateTab), "Icons.AnnotateTab.png"));
            this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.mImageList.Images.SetKeyName(0, "");
            this.mImageList.Images.SetKeyName(1, "");
            this.mImageList.Images.SetKeyName(2, "");
            this.mImageList.Images.SetKeyName(3, "");
            this.mImageList.Images.SetKeyName(4, "");
            this.mImageList.Images.SetKeyName(5, "");
            this.mImageList.Images.SetKeyName(6, "");
            this.mImageList.Images.SetKeyName(7, "WebServiceSource.png");
            this.mImageList.Images.SetKeyName(8, "WebsiteSources.png");
            // 
            // mContentsLabel
            // 
            this.mContentsLabel.AutoSize = true;
            this.mContentsLabel.Location = new System.Drawing.Point(5, 20);
            this.mContentsLabel.Name = "mContentsLabel";
            this.mContentsLabel.Size = new System.Drawing.Size(167, 13);
            this.mContentsLabel.TabIndex = 0;
            this.mContentsLabel.Text = "Select the annotation view below:";
            // 
            // mAnnotationSplitContainer
            // 
            this.mAnnotationSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mAnnotationSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.mAnnotationSplitContainer.Name = "mAnnotationSplitContainer";
            // 
            // mAnnotationSplitContainer.Panel1
            // 
            this.mAnnotationSplitContainer.Panel1.Controls.Add(this.mContentsBox);
            // 
            // mAnnotationSplitContainer.Panel2
            // 
            this.mAnnotationSplitContainer.Panel2.Controls.Add(this.mAnnotationsBox);
            this.mAnnotationSplitContainer.Size = new System.Drawing.Size(640, 400);
            this.mAnnotationSplitContainer.SplitterDistance = 240;
            this.mAnnotationSplitContainer.TabIndex = 25;
            // 
            // mXmlEditor
            // 
            this.mXmlEditor.ContextMenuStrip = this.mEditorContextMenu;
            this.mXmlEditor.DefaultComposeSettings.BackColor = System.Drawing.Color.White;
            this.mXmlEditor.DefaultComposeSettings.DefaultFont = new System.Drawing.Font("Arial", 10F);
            this.mXmlEditor.DefaultComposeSettings.Enabled = false;
            this.mXmlEditor.DefaultComposeSettings.ForeColor = System.Drawing.Color.Black;
            this.mXmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mXmlEditor.DocumentEncoding = Jaltetor.TechWriter.XmlEditor.EncodingType.WindowsCurrent;
            this.mXmlEditor.IsContextMenuEnabled = false;
            this.mXmlEditor.Location = new System.Drawing.Point(3, 16);
            this.mXmlEditor.Name = "mXmlEditor";
            this.mXmlEditor.OpenLinksInNewWindow = true;
            this.mXmlEditor.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.mXmlEditor.SelectionBackColor = System.Drawing.Color.Empty;
            this.mXmlEditor.SelectionBullets = false;
            this.mXmlEditor.SelectionFont = null;
            this.mXmlEditor.SelectionForeColor = System.Drawing.Color.Empty;
            this.mXmlEditor.SelectionNumbering = false;
            this.mXmlEditor.Size = new System.Drawing.Size(390, 381);
            this.mXmlEditor.TabIndex = 15;
            this.mXmlEditor.Text = "xmlEditorControl1";
            this.mXmlEditor.SelectionChanged += new Jaltetor.TechWriter.XmlEditor.SelectionChangedHandler(this.mXmlEditor_SelectionChanged);
            this.mXmlEditor.TextChanged += new System.EventHandler(this.mXmlEditor_TextChanged);
            // 
            // AnnotateTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mAnnotationSplitContainer);
            this.Name = "AnnotateTab";
            this.Size = new System.Drawing.Size(640, 400);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.AnnotateTab_Layout);
            this.Resize += new System.EventHandler(this.AnnotateTab_Resize);
            this.mAnnotationsBox.ResumeLayout(false);
            this.mEditorContextMenu.ResumeLayout(false);
            this.mContentsBox.ResumeLayout(false);
            this.mContentsBox.PerformLayout();
            this.mAnnotationSplitContainer.Panel1.ResumeLayout(false);
            this.mAnnotationSplitContainer.Panel2.ResumeLayout(false);
            this.mAnnotationSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
