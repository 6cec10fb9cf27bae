namespace Squad_Manager.UI
{
	partial class MarkerTemplatePreview
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerTemplatePreview));
			this.group = new System.Windows.Forms.GroupBox();
			this.chkSizeDependsOnChar = new System.Windows.Forms.CheckBox();
			this.trackSize = new System.Windows.Forms.TrackBar();
			this.lblSize = new System.Windows.Forms.Label();
			this.comboStyle = new System.Windows.Forms.ComboBox();
			this.lblStyle = new System.Windows.Forms.Label();
			this.picPreview = new System.Windows.Forms.PictureBox();
			this.group.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
			this.SuspendLayout();
			// 
			// group
			// 
			this.group.Controls.Add(this.chkSizeDependsOnChar);
			this.group.Controls.Add(this.trackSize);
			this.group.Controls.Add(this.lblSize);
			this.group.Controls.Add(this.comboStyle);
			this.group.Controls.Add(this.lblStyle);
			this.group.Controls.Add(this.picPreview);
			resources.ApplyResources(this.group, "group");
			this.group.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.group.ForeColor = System.Drawing.Color.Lime;
			this.group.Name = "group";
			this.group.TabStop = false;
			// 
			// chkSizeDependsOnChar
			// 
			resources.ApplyResources(this.chkSizeDependsOnChar, "chkSizeDependsOnChar");
			this.chkSizeDependsOnChar.Name = "chkSizeDependsOnChar";
			this.chkSizeDependsOnChar.UseVisualStyleBackColor = true;
			this.chkSizeDependsOnChar.CheckedChanged += new System.EventHandler(this.chkSizeDependsOnChar_CheckedChanged);
			// 
			// trackSize
			// 
			this.trackSize.BackColor = System.Drawing.Color.Black;
			this.trackSize.LargeChange = 10;
			resources.ApplyResources(this.trackSize, "trackSize");
			this.trackSize.Maximum = 50;
			this.trackSize.Minimum = 10;
			this.trackSize.Name = "trackSize";
			this.trackSize.SmallChange = 5;
			this.trackSize.TickFrequency = 10;
			this.trackSize.Value = 10;
			this.trackSize.ValueChanged += new System.EventHandler(this.trackSize_ValueChanged);
			// 
			// lblSize
			// 
			resources.ApplyResources(this.lblSize, "lblSize");
			this.lblSize.Name = "lblSize";
			// 
			// comboStyle
			// 
			this.comboStyle.FormattingEnabled = true;
			this.comboStyle.Items.AddRange(new object[] {
			resources.GetString("comboStyle.Items"),
			resources.GetString("comboStyle.Items1"),
			resources.GetString("comboStyle.Items2"),
			resources.GetString("comboStyle.Items3"),
			resources.GetString("comboStyle.Items4"),
			resources.GetString("comboStyle.Items5"),
			resources.GetString("comboStyle.Items6"),
			resources.GetString("comboStyle.Items7"),
			resources.GetString("comboStyle.Items8")});
			resources.ApplyResources(this.comboStyle, "comboStyle");
			this.comboStyle.Name = "comboStyle";
			this.comboStyle.SelectedIndexChanged += new System.EventHandler(this.comboStyle_SelectedIndexChanged);
			// 
			// lblStyle
			// 
			resources.ApplyResources(this.lblStyle, "lblStyle");
			this.lblStyle.Name = "lblStyle";
			// 
			// picPreview
			// 
			this.picPreview.BackgroundImage = global::Squad_Manager.Properties.Resources.grid;
			this.picPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.picPreview, "picPreview");
			this.picPreview.Name = "picPreview";
			this.picPreview.TabStop = false;
			// 
			// MarkerTemplatePreview
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.group);
			this.Name = "MarkerTemplatePreview";
			this.group.ResumeLayout(false);
			this.group.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox group;
		private System.Windows.Forms.PictureBox picPreview;
		private System.Windows.Forms.ComboBox comboStyle;
		private System.Windows.Forms.Label lblStyle;
		private System.Windows.Forms.CheckBox chkSizeDependsOnChar;
		private System.Windows.Forms.TrackBar trackSize;
		private System.Windows.Forms.Label lblSize;
	}
}
