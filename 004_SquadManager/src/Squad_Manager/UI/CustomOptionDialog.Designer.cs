namespace Squad_Manager.UI
{
    partial class CustomOptionDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomOptionDialog));
            this.labelQuestion = new System.Windows.Forms.Label();
            this.buttonTemplate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelQuestion
            // 
            resources.ApplyResources(this.labelQuestion, "labelQuestion");
            this.labelQuestion.BackColor = System.Drawing.Color.Transparent;
            this.labelQuestion.Name = "labelQuestion";
            // 
            // buttonTemplate
            // 
            resources.ApplyResources(this.buttonTemplate, "buttonTemplate");
            this.buttonTemplate.BackColor = System.Drawing.Color.Black;
            this.buttonTemplate.BackgroundImage = global::Squad_Manager.Properties.Resources.bg_blurred;
            this.buttonTemplate.ForeColor = System.Drawing.Color.Lime;
            this.buttonTemplate.Name = "buttonTemplate";
            this.buttonTemplate.UseVisualStyleBackColor = false;
            this.buttonTemplate.Click += new System.EventHandler(this.optionSelected);
            // 
            // CustomOptionDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.Controls.Add(this.buttonTemplate);
            this.Controls.Add(this.labelQuestion);
            this.ForeColor = System.Drawing.Color.Lime;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomOptionDialog";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelQuestion;
        private System.Windows.Forms.Button buttonTemplate;
    }
}
