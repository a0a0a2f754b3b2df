namespace Jaltetor.TechWriter
{
	public partial class SchemaOptionsTab
	{
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			mElementOptionBox = new System.Windows.Forms.GroupBox();
			mIncludeElementRemarks = new System.Windows.Forms.CheckBox();
			mIncludeElementExample = new System.Windows.Forms.CheckBox();
			mIncludeElementDefault = new System.Windows.Forms.CheckBox();
			mIncludeElementReferencedBy = new System.Windows.Forms.CheckBox();
			mIncludeElementDefinition = new System.Windows.Forms.CheckBox();
			mIncludeElementRestrictions = new System.Windows.Forms.CheckBox();
			mIncludeElementEnumerations = new System.Windows.Forms.CheckBox();
			mIncludeElementType = new System.Windows.Forms.CheckBox();
			mIncludeElementComments = new System.Windows.Forms.CheckBox();
			mAttributeOptionBox = new System.Windows.Forms.GroupBox();
			mOmitAttributeTopics = new System.Windows.Forms.CheckBox();
			mIncludeAttributeRemarks = new System.Windows.Forms.CheckBox();
			mIncludeAttributeReferencedBy = new System.Windows.Forms.CheckBox();
			mIncludeAttributeDefinition = new System.Windows.Forms.CheckBox();
			mIncludeAttributeRestrictions = new System.Windows.Forms.CheckBox();
			mIncludeAttributeEnumerations = new System.Windows.Forms.CheckBox();
			mIncludeAttributeDefault = new System.Windows.Forms.CheckBox();
			mIncludeAttributeRequired = new System.Windows.Forms.CheckBox();
			mIncludeAttributeType = new System.Windows.Forms.CheckBox();
			mIncludeAttributeComments = new System.Windows.Forms.CheckBox();
			mSimpleTypeOptionBox = new System.Windows.Forms.GroupBox();
			mIncludeSimpleTypeRemarks = new System.Windows.Forms.CheckBox();
			mIncludeSimpleTypeReferencedBy = new System.Windows.Forms.CheckBox();
			mIncludeSimpleTypeDefinition = new System.Windows.Forms.CheckBox();
			mIncludeSimpleTypeRestrictions = new System.Windows.Forms.CheckBox();
			mIncludeSimpleTypeEnumerations = new System.Windows.Forms.CheckBox();
			mIncludeSimpleTypeBaseType = new System.Windows.Forms.CheckBox();
			mIncludeSimpleTypeComments = new System.Windows.Forms.CheckBox();
			mComplexTypeOptionBox = new System.Windows.Forms.GroupBox();
			mIncludeComplexTypeRemarks = new System.Windows.Forms.CheckBox();
			mIncludeComplexTypeReferencedBy = new System.Windows.Forms.CheckBox();
			mIncludeComplexTypeDefinition = new System.Windows.Forms.CheckBox();
			mIncludeComplexTypeBaseType = new System.Windows.Forms.CheckBox();
			mIncludeComplexTypeComments = new System.Windows.Forms.CheckBox();
			mOtherOptionBox = new System.Windows.Forms.GroupBox();
			mIncludeSchemaComments = new System.Windows.Forms.CheckBox();
			mIncludeSchemaRemarks = new System.Windows.Forms.CheckBox();
			mIncludePrefixOnObjects = new System.Windows.Forms.CheckBox();
			mIncludeNamespacePrefix = new System.Windows.Forms.CheckBox();
			mIncludeNamespaceDefinition = new System.Windows.Forms.CheckBox();
			mContentModelOptionBox = new System.Windows.Forms.GroupBox();
			mSortNonSequencedContents = new System.Windows.Forms.CheckBox();
			mIncludeContentModelDefault = new System.Windows.Forms.CheckBox();
			mIncludeContentModelCompositor = new System.Windows.Forms.CheckBox();
			mIncludeContentModelOccurs = new System.Windows.Forms.CheckBox();
			mIncludeContentModelType = new System.Windows.Forms.CheckBox();
			mIncludeContentModelComments = new System.Windows.Forms.CheckBox();
			mIncludeElementNillable = new System.Windows.Forms.CheckBox();
			mElementOptionBox.SuspendLayout();
			mAttributeOptionBox.SuspendLayout();
			mSimpleTypeOptionBox.SuspendLayout();
			mComplexTypeOptionBox.SuspendLayout();
			mOtherOptionBox.SuspendLayout();
			mContentModelOptionBox.SuspendLayout();
			SuspendLayout();
			// 
			// mElementOptionBox
			// 
			mElementOptionBox.Controls.Add(mIncludeElementRemarks);
			mElementOptionBox.Controls.Add(mIncludeElementExample);
			mElementOptionBox.Controls.Add(mIncludeElementDefault);
			mElementOptionBox.Controls.Add(mIncludeElementReferencedBy);
			mElementOptionBox.Controls.Add(mIncludeElementDefinition);
			mElementOptionBox.Controls.Add(mIncludeElementRestrictions);
			mElementOptionBox.Controls.Add(mIncludeElementEnumerations);
			mElementOptionBox.Controls.Add(mIncludeElementType);
			mElementOptionBox.Controls.Add(mIncludeElementComments);
			mElementOptionBox.Location = new System.Drawing.Point(3, 243);
			mElementOptionBox.Name = "mElementOptionBox";
			mElementOptionBox.Size = new System.Drawing.Size(306, 158);
			mElementOptionBox.TabIndex = 3;
			mElementOptionBox.TabStop = false;
			mElementOptionBox.Text = "Element Options";
			// 
			// mIncludeElementRemarks
			// 
			mIncludeElementRemarks.AutoSize = true;
			mIncludeElementRemarks.Location = new System.Drawing.Point(176, 17);
			mIncludeElementRemarks.Name = "mIncludeElementRemarks";
			mIncludeElementRemarks.Size = new System.Drawing.Size(101, 17);
			mIncludeElementRemarks.TabIndex = 5;
			mIncludeElementRemarks.Text = "Include remarks";
			mIncludeElementRemarks.UseVisualStyleBackColor = true;
			mIncludeElementRemarks.Click += OnOptionClick;
			// 
			// mIncludeElementExample
			// 
			mIncludeElementExample.AutoSize = true;
			mIncludeElementExample.Location = new System.Drawing.Point(176, 86);
			mIncludeElementExample.Name = "mIncludeElementExample";
			mIncludeElementExample.Size = new System.Drawing.Size(103, 17);
			mIncludeElementExample.TabIndex = 8;
			mIncludeElementExample.Text = "Include example";
			mIncludeElementExample.UseVisualStyleBackColor = true;
			mIncludeElementExample.Click += OnOptionClick;
			// 
			// mIncludeElementDefault
			// 
			mIncludeElementDefault.AutoSize = true;
			mIncludeElementDefault.Location = new System.Drawing.Point(6, 86);
			mIncludeElementDefault.Name = "mIncludeElementDefault";
			mIncludeElementDefault.Size = new System.Drawing.Size(125, 17);
			mIncludeElementDefault.TabIndex = 3;
			mIncludeElementDefault.Text = "Include default value";
			mIncludeElementDefault.UseVisualStyleBackColor = true;
			mIncludeElementDefault.Click += OnOptionClick;
			// 
			// mIncludeElementReferencedBy
			// 
			mIncludeElementReferencedBy.AutoSize = true;
			mIncludeElementReferencedBy.Location = new System.Drawing.Point(176, 109);
			mIncludeElementReferencedBy.Name = "mIncludeElementReferencedBy";
			mIncludeElementReferencedBy.Size = new System.Drawing.Size(114, 17);
			mIncludeElementReferencedBy.TabIndex = 4;
			mIncludeElementReferencedBy.Text = "Include references";
			mIncludeElementReferencedBy.UseVisualStyleBackColor = true;
			mIncludeElementReferencedBy.Click += OnOptionClick;
			// 
			// mIncludeElementDefinition
			// 
			mIncludeElementDefinition.AutoSize = true;
			mIncludeElementDefinition.Location = new System.Drawing.Point(176, 63);
			mIncludeElementDefinition.Name = "mIncludeElementDefinition";
			mIncludeElementDefinition.Size = new System.Drawing.Size(106, 17);
			mIncludeElementDefinition.TabIndex = 7;
			mIncludeElementDefinition.Text = "Include definition";
			mIncludeElementDefinition.UseVisualStyleBackColor = true;
			mIncludeElementDefinition.Click += OnOptionClick;
			// 
			// mIncludeElementRestrictions
			// 
			mIncludeElementRestrictions.AutoSize = true;
			mIncludeElementRestrictions.Location = new System.Drawing.Point(176, 40);
			mIncludeElementRestrictions.Name = "mIncludeElementRestrictions";
			mIncludeElementRestrictions.Size = new System.Drawing.Size(114, 17);
			mIncludeElementRestrictions.TabIndex = 6;
			mIncludeElementRestrictions.Text = "Include restrictions";
			mIncludeElementRestrictions.UseVisualStyleBackColor = true;
			mIncludeElementRestrictions.Click += OnOptionClick;
			// 
			// mIncludeElementEnumerations
			// 
			mIncludeElementEnumerations.AutoSize = true;
			mIncludeElementEnumerations.Location = new System.Drawing.Point(6, 63);
			mIncludeElementEnumerations.Name = "mIncludeElementEnumerations";
			mIncludeElementEnumerations.Size = new System.Drawing.Size(127, 17);
			mIncludeElementEnumerations.TabIndex = 2;
			mIncludeElementEnumerations.Text = "Include enumerations";
			mIncludeElementEnumerations.UseVisualStyleBackColor = true;
			mIncludeElementEnumerations.Click += OnOptionClick;
			// 
			// mIncludeElementType
			// 
			mIncludeElementType.AutoSize = true;
			mIncludeElementType.Location = new System.Drawing.Point(6, 40);
			mIncludeElementType.Name = "mIncludeElementType";
			mIncludeElementType.Size = new System.Drawing.Size(124, 17);
			mIncludeElementType.TabIndex = 1;
			mIncludeElementType.Text = "Include element type";
			mIncludeElementType.UseVisualStyleBackColor = true;
			mIncludeElementType.Click += OnOptionClick;
			// 
			// mIncludeElementComments
			// 
			mIncludeElementComments.AutoSize = true;
			mIncludeElementComments.Location = new System.Drawing.Point(6, 17);
			mIncludeElementComments.Name = "mIncludeElementComments";
			mIncludeElementComments.Size = new System.Drawing.Size(160, 17);
			mIncludeElementComments.TabIndex = 0;
			mIncludeElementComments.Text = "Include element descriptions";
			mIncludeElementComments.UseVisualStyleBackColor = true;
			mIncludeElementComments.Click += OnOptionClick;
			// 
			// mAttributeOptionBox
			// 
			mAttributeOptionBox.Controls.Add(mOmitAttributeTopics);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeRemarks);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeReferencedBy);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeDefinition);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeRestrictions);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeEnumerations);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeDefault);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeRequired);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeType);
			mAttributeOptionBox.Controls.Add(mIncludeAttributeComments);
			mAttributeOptionBox.Location = new System.Drawing.Point(320, 243);
			mAttributeOptionBox.Name = "mAttributeOptionBox";
			mAttributeOptionBox.Size = new System.Drawing.Size(313, 158);
			mAttributeOptionBox.TabIndex = 4;
			mAttributeOptionBox.TabStop = false;
			mAttributeOptionBox.Text = "Attribute Options";
			// 
			// mOmitAttributeTopics
			// 
			mOmitAttributeTopics.AutoSize = true;
			mOmitAttributeTopics.Location = new System.Drawing.Point(6, 132);
			mOmitAttributeTopics.Name = "mOmitAttributeTopics";
			mOmitAttributeTopics.Size = new System.Drawing.Size(298, 17);
			mOmitAttributeTopics.TabIndex = 5;
			mOmitAttributeTopics.Text = "Omit all attribute topics and references to filtered attributes";
			mOmitAttributeTopics.UseVisualStyleBackColor = true;
			mOmitAttributeTopics.Click += OnOptionClick;
			// 
			// mIncludeAttributeRemarks
			// 
			mIncludeAttributeRemarks.AutoSize = true;
			mIncludeAttributeRemarks.Location = new System.Drawing.Point(185, 17);
			mIncludeAttributeRemarks.Name = "mIncludeAttributeRemarks";
			mIncludeAttributeRemarks.Size = new System.Drawing.Size(101, 17);
			mIncludeAttributeRemarks.TabIndex = 6;
			mIncludeAttributeRemarks.Text = "Include remarks";
			mIncludeAttributeRemarks.UseVisualStyleBackColor = true;
			mIncludeAttributeRemarks.Click += OnOptionClick;
			// 
			// mIncludeAttributeReferencedBy
			// 
			mIncludeAttributeReferencedBy.AutoSize = true;
			mIncludeAttributeReferencedBy.Location = new System.Drawing.Point(6, 109);
			mIncludeAttributeReferencedBy.Name = "mIncludeAttributeReferencedBy";
			mIncludeAttributeReferencedBy.Size = new System.Drawing.Size(114, 17);
			mIncludeAttributeReferencedBy.TabIndex = 4;
			mIncludeAttributeReferencedBy.Text = "Include references";
			mIncludeAttributeReferencedBy.UseVisualStyleBackColor = true;
			mIncludeAttributeReferencedBy.Click += OnOptionClick;
			// 
			// mIncludeAttributeDefinition
			// 
			mIncludeAttributeDefinition.AutoSize = true;
			mIncludeAttributeDefinition.Location = new System.Drawing.Point(185, 63);
			mIncludeAttributeDefinition.Name = "mIncludeAttributeDefinition";
			mIncludeAttributeDefinition.Size = new System.Drawing.Size(106, 17);
			mIncludeAttributeDefinition.TabIndex = 8;
			mIncludeAttributeDefinition.Text = "Include definition";
			mIncludeAttributeDefinition.UseVisualStyleBackColor = true;
			mIncludeAttributeDefinition.Click += OnOptionClick;
			// 
			// mIncludeAttributeRestrictions
			// 
			mIncludeAttributeRestrictions.AutoSize = true;
			mIncludeAttributeRestrictions.Location = new System.Drawing.Point(185, 40);
			mIncludeAttributeRestrictions.Name = "mIncludeAttributeRestrictions";
			mIncludeAttributeRestrictions.Size = new System.Drawing.Size(114, 17);
			mIncludeAttributeRestrictions.TabIndex = 7;
			mIncludeAttributeRestrictions.Text = "Include restrictions";
			mIncludeAttributeRestrictions.UseVisualStyleBackColor = true;
			mIncludeAttributeRestrictions.Click += OnOptionClick;
			// 
			// mIncludeAttributeEnumerations
			// 
			mIncludeAttributeEnumerations.AutoSize = true;
			mIncludeAttributeEnumerations.Location = new System.Drawing.Point(6, 63);
			mIncludeAttributeEnumerations.Name = "mIncludeAttributeEnumerations";
			mIncludeAttributeEnumerations.Size = new System.Drawing.Size(127, 17);
			mIncludeAttributeEnumerations.TabIndex = 2;
			mIncludeAttributeEnumerations.Text = "Include enumerations";
			mIncludeAttributeEnumerations.UseVisualStyleBackColor = true;
			mIncludeAttributeEnumerations.Click += OnOptionClick;
			// 
			// mIncludeAttributeDefault
			// 
			mIncludeAttributeDefault.AutoSize = true;
			mIncludeAttributeDefault.Location = new System.Drawing.Point(185, 86);
			mIncludeAttributeDefault.Name = "mIncludeAttributeDefault";
			mIncludeAttributeDefault.Size = new System.Drawing.Size(125, 17);
			mIncludeAttributeDefault.TabIndex = 9;
			mIncludeAttributeDefault.Text = "Include default value";
			mIncludeAttributeDefault.UseVisualStyleBackColor = true;
			mIncludeAttributeDefault.Click += OnOptionClick;
			// 
			// mIncludeAttributeRequired
			// 
			mIncludeAttributeRequired.AutoSize = true;
			mIncludeAttributeRequired.Location = new System.Drawing.Point(6, 86);
			mIncludeAttributeRequired.Name = "mIncludeAttributeRequired";
			mIncludeAttributeRequired.Size = new System.Drawing.Size(145, 17);
			mIncludeAttributeRequired.TabIndex = 3;
			mIncludeAttributeRequired.Text = "Include required indicator";
			mIncludeAttributeRequired.UseVisualStyleBackColor = true;
			mIncludeAttributeRequired.Click += OnOptionClick;
			// 
			// mIncludeAttributeType
			// 
			mIncludeAttributeType.AutoSize = true;
			mIncludeAttributeType.Location = new System.Drawing.Point(6, 40);
			mIncludeAttributeType.Name = "mIncludeAttributeType";
			mIncludeAttributeType.Size = new System.Drawing.Size(125, 17);
			mIncludeAttributeType.TabIndex = 1;
			mIncludeAttributeType.Text = "Include attribute type";
			mIncludeAttributeType.UseVisualStyleBackColor = true;
			mIncludeAttributeType.Click += OnOptionClick;
			// 
			// mIncludeAttributeComments
			// 
			mIncludeAttributeComments.AutoSize = true;
			mIncludeAttributeComments.Location = new System.Drawing.Point(6, 17);
			mIncludeAttributeComments.Name = "mIncludeAttributeComments";
			mIncludeAttributeComments.Size = new System.Drawing.Size(161, 17);
			mIncludeAttributeComments.TabIndex = 0;
			mIncludeAttributeComments.Text = "Include attribute descriptions";
			mIncludeAttributeComments.UseVisualStyleBackColor = true;
			mIncludeAttributeComments.Click += OnOptionClick;
			// 
			// mSimpleTypeOptionBox
			// 
			mSimpleTypeOptionBox.Controls.Add(mIncludeSimpleTypeRemarks);
			mSimpleTypeOptionBox.Controls.Add(mIncludeSimpleTypeReferencedBy);
			mSimpleTypeOptionBox.Controls.Add(mIncludeSimpleTypeDefinition);
			mSimpleTypeOptionBox.Controls.Add(mIncludeSimpleTypeRestrictions);
			mSimpleTypeOptionBox.Controls.Add(mIncludeSimpleTypeEnumerations);
			mSimpleTypeOptionBox.Controls.Add(mIncludeSimpleTypeBaseType);
			mSimpleTypeOptionBox.Controls.Add(mIncludeSimpleTypeComments);
			mSimpleTypeOptionBox.Location = new System.Drawing.Point(320, 3);
			mSimpleTypeOptionBox.Name = "mSimpleTypeOptionBox";
			mSimpleTypeOptionBox.Size = new System.Drawing.Size(314, 114);
			mSimpleTypeOptionBox.TabIndex = 1;
			mSimpleTypeOptionBox.TabStop = false;
			mSimpleTypeOptionBox.Text = "Simple Type Options";
			// 
			// mIncludeSimpleTypeRemarks
			// 
			mIncludeSimpleTypeRemarks.AutoSize = true;
			mIncludeSimpleTypeRemarks.Location = new System.Drawing.Point(185, 17);
			mIncludeSimpleTypeRemarks.Name = "mIncludeSimpleTypeRemarks";
			mIncludeSimpleTypeRemarks.Size = new System.Drawing.Size(101, 17);
			mIncludeSimpleTypeRemarks.TabIndex = 4;
			mIncludeSimpleTypeRemarks.Text = "Include remarks";
			mIncludeSimpleTypeRemarks.UseVisualStyleBackColor = true;
			mIncludeSimpleTypeRemarks.Click += OnOptionClick;
			// 
			// mIncludeSimpleTypeReferencedBy
			// 
			mIncludeSimpleTypeReferencedBy.AutoSize = true;
			mIncludeSimpleTypeReferencedBy.Location = new System.Drawing.Point(6, 86);
			mIncludeSimpleTypeReferencedBy.Name = "mIncludeSimpleTypeReferencedBy";
			mIncludeSimpleTypeReferencedBy.Size = new System.Drawing.Size(114, 17);
			mIncludeSimpleTypeReferencedBy.TabIndex = 3;
			mIncludeSimpleTypeReferencedBy.Text = "Include references";
			mIncludeSimpleTypeReferencedBy.UseVisualStyleBackColor = true;
			mIncludeSimpleTypeReferencedBy.Click += OnOptionClick;
			// 
			// mIncludeSimpleTypeDefinition
			// 
			mIncludeSimpleTypeDefinition.AutoSize = true;
			mIncludeSimpleTypeDefinition.Location = new System.Drawing.Point(185, 63);
			mIncludeSimpleTypeDefinition.Name = "mIncludeSimpleTypeDefinition";
			mIncludeSimpleTypeDefinition.Size = new System.Drawing.Size(106, 17);
			mIncludeSimpleTypeDefinition.TabIndex = 6;
			mIncludeSimpleTypeDefinition.Text = "Include definition";
			mIncludeSimpleTypeDefinition.UseVisualStyleBackColor = true;
			mIncludeSimpleTypeDefinition.Click += OnOptionClick;
			// 
			// mIncludeSimpleTypeRestrictions
			// 
			mIncludeSimpleTypeRestrictions.AutoSize = true;
			mIncludeSimpleTypeRestrictions.Location = new System.Drawing.Point(185, 40);
			mIncludeSimpleTypeRestrictions.Name = "mIncludeSimpleTypeRestrictions";
			mIncludeSimpleTypeRestrictions.Size = new System.Drawing.Size(114, 17);
			mIncludeSimpleTypeRestrictions.TabIndex = 5;
			mIncludeSimpleTypeRestrictions.Text = "Include restrictions";
			mIncludeSimpleTypeRestrictions.UseVisualStyleBackColor = true;
			mIncludeSimpleTypeRestrictions.Click += OnOptionClick;
			// 
			// mIncludeSimpleTypeEnumerations
			// 
			mIncludeSimpleTypeEnumerations.AutoSize = true;
			mIncludeSimpleTypeEnumerations.Location = new System.Drawing.Point(6, 63);
			mIncludeSimpleTypeEnumerations.Name = "mIncludeSimpleTypeEnumerations";
			mIncludeSimpleTypeEnumerations.Size = new System.Drawing.Size(127, 17);
			mIncludeSimpleTypeEnumerations.TabIndex = 2;
			mIncludeSimpleTypeEnumerations.Text = "Include enumerations";
			mIncludeSimpleTypeEnumerations.UseVisualStyleBackColor = true;
			mIncludeSimpleTypeEnumerations.Click += OnOptionClick;
			// 
			// mIncludeSimpleTypeBaseType
			// 
			mIncludeSimpleTypeBaseType.AutoSize = true;
			mIncludeSimpleTypeBaseType.Location = new System.Drawing.Point(6, 40);
			mIncludeSimpleTypeBaseType.Name = "mIncludeSimpleTypeBaseType";
			mIncludeSimpleTypeBaseType.Size = new System.Drawing.Size(110, 17);
			mIncludeSimpleTypeBaseType.TabIndex = 1;
			mIncludeSimpleTypeBaseType.Text = "Include base type";
			mIncludeSimpleTypeBaseType.UseVisualStyleBackColor = true;
			mIncludeSimpleTypeBaseType.Click += OnOptionClick;
			// 
			// mIncludeSimpleTypeComments
			// 
			mIncludeSimpleTypeComments.AutoSize = true;
			mIncludeSimpleTypeComments.Location = new System.Drawing.Point(5, 17);
			mIncludeSimpleTypeComments.Name = "mIncludeSimpleTypeComments";
			mIncludeSimpleTypeComments.Size = new System.Drawing.Size(120, 17);
			mIncludeSimpleTypeComments.TabIndex = 0;
			mIncludeSimpleTypeComments.Text = "Include descriptions";
			mIncludeSimpleTypeComments.UseVisualStyleBackColor = true;
			mIncludeSimpleTypeComments.Click += OnOptionClick;
			// 
			// mComplexTypeOptionBox
			// 
			mComplexTypeOptionBox.Controls.Add(mIncludeComplexTypeRemarks);
			mComplexTypeOptionBox.Controls.Add(mIncludeComplexTypeReferencedBy);
			mComplexTypeOptionBox.Controls.Add(mIncludeComplexTypeDefinition);
			mComplexTypeOptionBox.Controls.Add(mIncludeComplexTypeBaseType);
			mComplexTypeOptionBox.Controls.Add(mIncludeComplexTypeComments);
			mComplexTypeOptionBox.Location = new System.Drawing.Point(320, 123);
			mComplexTypeOptionBox.Name = "mComplexTypeOptionBox";
			mComplexTypeOptionBox.Size = new System.Drawing.Size(314, 114);
			mComplexTypeOptionBox.TabIndex = 2;
			mComplexTypeOptionBox.TabStop = false;
			mComplexTypeOptionBox.Text = "Complex Type Options";
			// 
			// mIncludeComplexTypeRemarks
			// 
			mIncludeComplexTypeRemarks.AutoSize = true;
			mIncludeComplexTypeRemarks.Location = new System.Drawing.Point(185, 17);
			mIncludeComplexTypeRemarks.Name = "mIncludeComplexTypeRemarks";
			mIncludeComplexTypeRemarks.Size = new System.Drawing.Size(101, 17);
			mIncludeComplexTypeRemarks.TabIndex = 3;
			mIncludeComplexTypeRemarks.Text = "Include remarks";
			mIncludeComplexTypeRemarks.UseVisualStyleBackColor = true;
			mIncludeComplexTypeRemarks.Click += OnOptionClick;
			// 
			// mIncludeComplexTypeReferencedBy
			// 
			mIncludeComplexTypeReferencedBy.AutoSize = true;
			mIncludeComplexTypeReferencedBy.Location = new System.Drawing.Point(6, 63);
			mIncludeComplexTypeReferencedBy.Name = "mIncludeComplexTypeReferencedBy";
			mIncludeComplexTypeReferencedBy.Size = new System.Drawing.Size(114, 17);
			mIncludeComplexTypeReferencedBy.TabIndex = 2;
			mIncludeComplexTypeReferencedBy.Text = "Include references";
			mIncludeComplexTypeReferencedBy.UseVisualStyleBackColor = true;
			mIncludeComplexTypeReferencedBy.Click += OnOptionClick;
			// 
			// mIncludeComplexTypeDefinition
			// 
			mIncludeComplexTypeDefinition.AutoSize = true;
			mIncludeComplexTypeDefinition.Location = new System.Drawing.Point(185, 40);
			mIncludeComplexTypeDefinition.Name = "mIncludeComplexTypeDefinition";
			mIncludeComplexTypeDefinition.Size = new System.Drawing.Size(106, 17);
			mIncludeComplexTypeDefinition.TabIndex = 4;
			mIncludeComplexTypeDefinition.Text = "Include definition";
			mIncludeComplexTypeDefinition.UseVisualStyleBackColor = true;
			mIncludeComplexTypeDefinition.Click += OnOptionClick;
			// 
			// mIncludeComplexTypeBaseType
			// 
			mIncludeComplexTypeBaseType.AutoSize = true;
			mIncludeComplexTypeBaseType.Location = new System.Drawing.Point(6, 40);
			mIncludeComplexTypeBaseType.Name = "mIncludeComplexTypeBaseType";
			mIncludeComplexTypeBaseType.Size = new System.Drawing.Size(110, 17);
			mIncludeComplexTypeBaseType.TabIndex = 1;
			mIncludeComplexTypeBaseType.Text = "Include base type";
			mIncludeComplexTypeBaseType.UseVisualStyleBackColor = true;
			mIncludeComplexTypeBaseType.Click += OnOptionClick;
			// 
			// mIncludeComplexTypeComments
			// 
			mIncludeComplexTypeComments.AutoSize = true;
			mIncludeComplexTypeComments.Location = new System.Drawing.Point(6, 17);
			mIncludeComplexTypeComments.Name = "mIncludeComplexTypeComments";
			mIncludeComplexTypeComments.Size = new System.Drawing.Size(120, 17);
			mIncludeComplexTypeComments.TabIndex = 0;
			mIncludeComplexTypeComments.Text = "Include descriptions";
			mIncludeComplexTypeComments.UseVisualStyleBackColor = true;
			mIncludeComplexTypeComments.Click += OnOptionClick;
			// 
			// mOtherOptionBox
			// 
			mOtherOptionBox.Controls.Add(mIncludeSchemaComments);
			mOtherOptionBox.Controls.Add(mIncludeSchemaRemarks);
			mOtherOptionBox.Controls.Add(mIncludePrefixOnObjects);
			mOtherOptionBox.Controls.Add(mIncludeNamespacePrefix);
			mOtherOptionBox.Controls.Add(mIncludeNamespaceDefinition);
			mOtherOptionBox.Location = new System.Drawing.Point(3, 3);
			mOtherOptionBox.Name = "mOtherOptionBox";
			mOtherOptionBox.Size = new System.Drawing.Size(306, 114);
			mOtherOptionBox.TabIndex = 0;
			mOtherOptionBox.TabStop = false;
			mOtherOptionBox.Text = "XML Schema Options";
			// 
			// mIncludeSchemaComments
			// 
			mIncludeSchemaComments.AutoSize = true;
			mIncludeSchemaComments.Location = new System.Drawing.Point(6, 17);
			mIncludeSchemaComments.Name = "mIncludeSchemaComments";
			mIncludeSchemaComments.Size = new System.Drawing.Size(160, 17);
			mIncludeSchemaComments.TabIndex = 0;
			mIncludeSchemaComments.Text = "Include schema descriptions";
			mIncludeSchemaComments.UseVisualStyleBackColor = true;
			mIncludeSchemaComments.Click += OnOptionClick;
			// 
			// mIncludeSchemaRemarks
			// 
			mIncludeSchemaRemarks.AutoSize = true;
			mIncludeSchemaRemarks.Location = new System.Drawing.Point(176, 17);
			mIncludeSchemaRemarks.Name = "mIncludeSchemaRemarks";
			mIncludeSchemaRemarks.Size = new System.Drawing.Size(101, 17);
			mIncludeSchemaRemarks.TabIndex = 4;
			mIncludeSchemaRemarks.Text = "Include remarks";
			mIncludeSchemaRemarks.UseVisualStyleBackColor = true;
			mIncludeSchemaRemarks.Click += OnOptionClick;
			// 
			// mIncludePrefixOnObjects
			// 
			mIncludePrefixOnObjects.AutoSize = true;
			mIncludePrefixOnObjects.Location = new System.Drawing.Point(5, 86);
			mIncludePrefixOnObjects.Name = "mIncludePrefixOnObjects";
			mIncludePrefixOnObjects.Size = new System.Drawing.Size(250, 17);
			mIncludePrefixOnObjects.TabIndex = 3;
			mIncludePrefixOnObjects.Text = "Include namespace prefixes on schema objects";
			mIncludePrefixOnObjects.UseVisualStyleBackColor = true;
			mIncludePrefixOnObjects.Click += OnOptionClick;
			// 
			// mIncludeNamespacePrefix
			// 
			mIncludeNamespacePrefix.AutoSize = true;
			mIncludeNamespacePrefix.Location = new System.Drawing.Point(6, 63);
			mIncludeNamespacePrefix.Name = "mIncludeNamespacePrefix";
			mIncludeNamespacePrefix.Size = new System.Drawing.Size(264, 17);
			mIncludeNamespacePrefix.TabIndex = 2;
			mIncludeNamespacePrefix.Text = "Include namespace prefixes on schema overviews";
			mIncludeNamespacePrefix.UseVisualStyleBackColor = true;
			mIncludeNamespacePrefix.Click += OnOptionClick;
			// 
			// mIncludeNamespaceDefinition
			// 
			mIncludeNamespaceDefinition.AutoSize = true;
			mIncludeNamespaceDefinition.Location = new System.Drawing.Point(6, 40);
			mIncludeNamespaceDefinition.Name = "mIncludeNamespaceDefinition";
			mIncludeNamespaceDefinition.Size = new System.Drawing.Size(169, 17);
			mIncludeNamespaceDefinition.TabIndex = 1;
			mIncludeNamespaceDefinition.Text = "Include namespace definitions";
			mIncludeNamespaceDefinition.UseVisualStyleBackColor = true;
			mIncludeNamespaceDefinition.Click += OnOptionClick;
			// 
			// mContentModelOptionBox
			// 
			mContentModelOptionBox.Controls.Add(mIncludeElementNillable);
			mContentModelOptionBox.Controls.Add(mSortNonSequencedContents);
			mContentModelOptionBox.Controls.Add(mIncludeContentModelDefault);
			mContentModelOptionBox.Controls.Add(mIncludeContentModelCompositor);
			mContentModelOptionBox.Controls.Add(mIncludeContentModelOccurs);
			mContentModelOptionBox.Controls.Add(mIncludeContentModelType);
			mContentModelOptionBox.Controls.Add(mIncludeContentModelComments);
			mContentModelOptionBox.Location = new System.Drawing.Point(3, 123);
			mContentModelOptionBox.Name = "mContentModelOptionBox";
			mContentModelOptionBox.Size = new System.Drawing.Size(306, 114);
			mContentModelOptionBox.TabIndex = 2;
			mContentModelOptionBox.TabStop = false;
			mContentModelOptionBox.Text = "Content Model Options";
			// 
			// mSortNonSequencedContents
			// 
			mSortNonSequencedContents.AutoSize = true;
			mSortNonSequencedContents.Location = new System.Drawing.Point(6, 63);
			mSortNonSequencedContents.Name = "mSortNonSequencedContents";
			mSortNonSequencedContents.Size = new System.Drawing.Size(166, 17);
			mSortNonSequencedContents.TabIndex = 2;
			mSortNonSequencedContents.Text = "Sort non-sequenced contents";
			mSortNonSequencedContents.UseVisualStyleBackColor = true;
			mSortNonSequencedContents.Click += OnOptionClick;
			// 
			// mIncludeContentModelDefault
			// 
			mIncludeContentModelDefault.AutoSize = true;
			mIncludeContentModelDefault.Location = new System.Drawing.Point(176, 40);
			mIncludeContentModelDefault.Name = "mIncludeContentModelDefault";
			mIncludeContentModelDefault.Size = new System.Drawing.Size(125, 17);
			mIncludeContentModelDefault.TabIndex = 4;
			mIncludeContentModelDefault.Text = "Include default value";
			mIncludeContentModelDefault.UseVisualStyleBackColor = true;
			mIncludeContentModelDefault.Click += OnOptionClick;
			// 
			// mIncludeContentModelCompositor
			// 
			mIncludeContentModelCompositor.AutoSize = true;
			mIncludeContentModelCompositor.Location = new System.Drawing.Point(176, 17);
			mIncludeContentModelCompositor.Name = "mIncludeContentModelCompositor";
			mIncludeContentModelCompositor.Size = new System.Drawing.Size(120, 17);
			mIncludeContentModelCompositor.TabIndex = 3;
			mIncludeContentModelCompositor.Text = "Include compositors";
			mIncludeContentModelCompositor.UseVisualStyleBackColor = true;
			mIncludeContentModelCompositor.Click += OnOptionClick;
			// 
			// mIncludeContentModelOccurs
			// 
			mIncludeContentModelOccurs.AutoSize = true;
			mIncludeContentModelOccurs.Location = new System.Drawing.Point(176, 63);
			mIncludeContentModelOccurs.Name = "mIncludeContentModelOccurs";
			mIncludeContentModelOccurs.Size = new System.Drawing.Size(123, 17);
			mIncludeContentModelOccurs.TabIndex = 5;
			mIncludeContentModelOccurs.Text = "Include occurrences";
			mIncludeContentModelOccurs.UseVisualStyleBackColor = true;
			mIncludeContentModelOccurs.Click += OnOptionClick;
			// 
			// mIncludeContentModelType
			// 
			mIncludeContentModelType.AutoSize = true;
			mIncludeContentModelType.Location = new System.Drawing.Point(6, 40);
			mIncludeContentModelType.Name = "mIncludeContentModelType";
			mIncludeContentModelType.Size = new System.Drawing.Size(123, 17);
			mIncludeContentModelType.TabIndex = 1;
			mIncludeContentModelType.Text = "Include content type";
			mIncludeContentModelType.UseVisualStyleBackColor = true;
			mIncludeContentModelType.Click += OnOptionClick;
			// 
			// mIncludeContentModelComments
			// 
			mIncludeContentModelComments.AutoSize = true;
			mIncludeContentModelComments.Location = new System.Drawing.Point(6, 17);
			mIncludeContentModelComments.Name = "mIncludeContentModelComments";
			mIncludeContentModelComments.Size = new System.Drawing.Size(159, 17);
			mIncludeContentModelComments.TabIndex = 0;
			mIncludeContentModelComments.Text = "Include content descriptions";
			mIncludeContentModelComments.UseVisualStyleBackColor = true;
			mIncludeContentModelComments.Click += OnOptionClick;
			// 
			// mIncludeElementNillable
			// 
			mIncludeElementNillable.AutoSize = true;
			mIncludeElementNillable.Location = new System.Drawing.Point(6, 86);
			mIncludeElementNillable.Name = "mIncludeElementNillable";
			mIncludeElementNillable.Size = new System.Drawing.Size(139, 17);
			mIncludeElementNillable.TabIndex = 9;
			mIncludeElementNillable.Text = "Include nillable indicator";
			mIncludeElementNillable.UseVisualStyleBackColor = true;
			// 
			// SchemaOptionsTab
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(mContentModelOptionBox);
			Controls.Add(mOtherOptionBox);
			Controls.Add(mSimpleTypeOptionBox);
			Controls.Add(mAttributeOptionBox);
			Controls.Add(mComplexTypeOptionBox);
			Controls.Add(mElementOptionBox);
			Name = "SchemaOptionsTab";
			Size = new System.Drawing.Size(637, 404);
			Layout += SchemaOptionsTab_Layout;
			Resize += OptionsTab_Resize;
			mElementOptionBox.ResumeLayout(false);
			mElementOptionBox.PerformLayout();
			mAttributeOptionBox.ResumeLayout(false);
			mAttributeOptionBox.PerformLayout();
			mSimpleTypeOptionBox.ResumeLayout(false);
			mSimpleTypeOptionBox.PerformLayout();
			mComplexTypeOptionBox.ResumeLayout(false);
			mComplexTypeOptionBox.PerformLayout();
			mOtherOptionBox.ResumeLayout(false);
			mOtherOptionBox.PerformLayout();
			mContentModelOptionBox.ResumeLayout(false);
			mContentModelOptionBox.PerformLayout();
			ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox mElementOptionBox;
		private System.Windows.Forms.CheckBox mIncludeElementComments;
		private System.Windows.Forms.GroupBox mAttributeOptionBox;
		private System.Windows.Forms.CheckBox mIncludeAttributeComments;
		private System.Windows.Forms.GroupBox mSimpleTypeOptionBox;
		private System.Windows.Forms.CheckBox mIncludeSimpleTypeComments;
		private System.Windows.Forms.GroupBox mComplexTypeOptionBox;
		private System.Windows.Forms.CheckBox mIncludeComplexTypeComments;
		private System.Windows.Forms.GroupBox mOtherOptionBox;
		private System.Windows.Forms.CheckBox mIncludeNamespaceDefinition;
		private System.Windows.Forms.CheckBox mIncludeAttributeType;
		private System.Windows.Forms.GroupBox mContentModelOptionBox;
		private System.Windows.Forms.CheckBox mIncludeContentModelOccurs;
		private System.Windows.Forms.CheckBox mIncludeContentModelType;
		private System.Windows.Forms.CheckBox mIncludeContentModelComments;
		private System.Windows.Forms.CheckBox mIncludeElementType;
		private System.Windows.Forms.CheckBox mIncludeSimpleTypeBaseType;
		private System.Windows.Forms.CheckBox mIncludeComplexTypeBaseType;
		private System.Windows.Forms.CheckBox mIncludeElementEnumerations;
		private System.Windows.Forms.CheckBox mIncludeElementRestrictions;
		private System.Windows.Forms.CheckBox mIncludeElementDefinition;
		private System.Windows.Forms.CheckBox mIncludeSimpleTypeDefinition;
		private System.Windows.Forms.CheckBox mIncludeSimpleTypeRestrictions;
		private System.Windows.Forms.CheckBox mIncludeSimpleTypeEnumerations;
		private System.Windows.Forms.CheckBox mIncludeComplexTypeDefinition;
		private System.Windows.Forms.CheckBox mIncludeAttributeDefault;
		private System.Windows.Forms.CheckBox mIncludeAttributeRequired;
		private System.Windows.Forms.CheckBox mIncludeNamespacePrefix;
		private System.Windows.Forms.CheckBox mIncludeContentModelCompositor;
		private System.Windows.Forms.CheckBox mIncludeAttributeDefinition;
		private System.Windows.Forms.CheckBox mIncludeAttributeRestrictions;
		private System.Windows.Forms.CheckBox mIncludeAttributeEnumerations;
		private System.Windows.Forms.CheckBox mIncludeElementReferencedBy;
		private System.Windows.Forms.CheckBox mIncludeSimpleTypeReferencedBy;
		private System.Windows.Forms.CheckBox mIncludeAttributeReferencedBy;
		private System.Windows.Forms.CheckBox mIncludeComplexTypeReferencedBy;
		private System.Windows.Forms.CheckBox mIncludeContentModelDefault;
		private System.Windows.Forms.CheckBox mIncludeElementDefault;
		private System.Windows.Forms.CheckBox mIncludeElementExample;
		private System.Windows.Forms.CheckBox mSortNonSequencedContents;
		private System.Windows.Forms.CheckBox mIncludePrefixOnObjects;
		private System.Windows.Forms.CheckBox mIncludeSimpleTypeRemarks;
		private System.Windows.Forms.CheckBox mIncludeComplexTypeRemarks;
		private System.Windows.Forms.CheckBox mIncludeAttributeRemarks;
		private System.Windows.Forms.CheckBox mIncludeElementRemarks;
		private System.Windows.Forms.CheckBox mIncludeSchemaRemarks;
		private System.Windows.Forms.CheckBox mIncludeSchemaComments;
		private System.Windows.Forms.CheckBox mOmitAttributeTopics;
		private System.Windows.Forms.CheckBox mIncludeElementNillable;

		#endregion


	}
}
