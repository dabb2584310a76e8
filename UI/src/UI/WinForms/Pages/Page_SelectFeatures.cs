/*
 * Shows the children of the product's root feature named "Custom" as a tree of check boxes,
 * keeping each feature's InstanceSelected equal to its node's check mark. Each node carries its
 * Feature in Tag, which the select and check handlers read back. Checking a node also checks its
 * ancestors, and unchecking it clears its descendants. Selecting a node fills the read-only pane
 * on the right with the feature's title, description and required disk space.
 */
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Package.Features;
using Tortabex.Deployment.WizardWorkflows.Utils;
using System.Windows.Forms;

namespace UI.WinForms.Pages
{
    using Dialogs;
    public class Page_SelectFeatures : UI.WinForms.Pages.Page_Base
    {
        private TreeView featuresTree;
        private SplitContainer splitContainer1;
        private RichTextBox featureDescription;

        /// <summary>
        /// Nettoie les ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.featuresTree = new System.Windows.Forms.TreeView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.featureDescription = new System.Windows.Forms.RichTextBox();
            this.panel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitContainer1);
            // 
            // featuresTree
            // 
            this.featuresTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.featuresTree.CheckBoxes = true;
            this.featuresTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.featuresTree.FullRowSelect = true;
            this.featuresTree.Location = new System.Drawing.Point(0, 0);
            this.featuresTree.Name = "featuresTree";
            this.featuresTree.Size = new System.Drawing.Size(402, 241);
            this.featuresTree.TabIndex = 0;
            this.featuresTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.featuresTree_AfterCheck);
            this.featuresTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.featuresTree_AfterSelect);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(3, 6);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.featuresTree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.featureDescription);
            this.splitContainer1.Size = new System.Drawing.Size(604, 243);
            this.splitContainer1.SplitterDistance = 404;
            this.splitContainer1.TabIndex = 1;
            // 
            // featureDescription
            // 
            this.featureDescription.BackColor = System.Drawing.Color.White;
            this.featureDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.featureDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.featureDescription.Location = new System.Drawing.Point(0, 0);
            this.featureDescription.Name = "featureDescription";
            this.featureDescription.ReadOnly = true;
            this.featureDescription.Size = new System.Drawing.Size(194, 241);
            this.featureDescription.TabIndex = 0;
            this.featureDescription.Text = "";
            // 
            // Page_SelectFeatures
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_SelectFeatures";
            this.panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The root "Custom" feature for the chosen source mode, or null when the product has none;
        /// it is set only in InitializePage.
        /// </summary>
        public Feature CustomFeature
        {
            get;
            private set;
        }

        public Page_SelectFeatures()
            : this(null) // Just for Visual Studio 2010
        {
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initialisé l'objet <see cref="Page_SelectFeatures"/>
        /// </summary>
        /// <param name="wizard"></param>
        public Page_SelectFeatures(WizardForm wizard, ProductSourceMode sourceMode = ProductSourceMode.Default)
            : base (wizard)
        {
            InitializeComponent();

            // With no wizard, as with the parameterless constructor, only the designer layout is
            // built: no strings and no tree.
            if (wizard != null)
                InitializePage(wizard, sourceMode);
        }

        protected virtual void InitializePage(WizardForm wizard, ProductSourceMode sourceMode)
        {
            pageTitle.Text = Wizard.Manager.GetString("CustomInstallation_Title");
            pageDescription.Text = Wizard.Manager.GetString("ComponentsSelect_Description");
            CustomFeature = wizard.Manager.MainProduct.FeaturesManager.FindRootFeature(sourceMode, "Custom");

            // Without a Custom feature the workflow is told that editing the selected components
            // is not possible, and the tree stays empty.
            wizard.UIProvider.WizardWorflow.Can_InstallEditSelectedComponents = CustomFeature != null;
            if (CustomFeature != null)
                FillFeaturesTree(CustomFeature);
        }

        private void FillFeaturesTree(Feature customFeature)
        {
            FillFeaturesTree(featuresTree.Nodes, customFeature.Children);
        }

        private void FillFeaturesTree(TreeNodeCollection tree, System.Collections.Generic.IEnumerable<Feature> features)
        {
            // BuildFeatureNode calls back into this method for each feature's children, so the
            // whole subtree is built depth first.
            foreach (var feature in features)
            {
                BuildFeatureNode(tree, feature);
            }
        }

        protected virtual void BuildFeatureNode(TreeNodeCollection tree, Feature feature)
        {
            var node = new TreeNode();
            node.Text = GetFeatureTitle(feature);
            node.Tag = feature;
            // The node is checked and filled before it is added, while it belongs to no TreeView,
            // so AfterCheck does not fire during the build.
            node.Checked = feature.InstanceSelected;

            FillFeaturesTree(node.Nodes, feature.Children);

            tree.Add(node);
        }


        private void featuresTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Cleared first, so the pane stays empty when nothing is selected or the node carries
            // no Feature.
            featureDescription.Text = "";

            if (featuresTree.SelectedNode != null)
            {
                Feature feature = featuresTree.SelectedNode.Tag as Feature;
                if (feature != null)
                {
                    // The resource string receives the title, the description and the formatted
                    // RequiredDiskSpace as its three arguments.
                    featureDescription.Text =
                        Wizard.Manager.GetString("ComponentsSelect_ComponentDescription",
                        GetFeatureTitle(feature),
                        feature.Description,
                        FormatUtils.FormatSize(feature.RequiredDiskSpace));
                }
            }
        }

        private string GetFeatureTitle(Feature feature)
        {
            // Falls back to Id when Title is null or empty, so every node gets some text.
            return string.IsNullOrEmpty(feature.Title) ? feature.Id : feature.Title;
        }

        private void featuresTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            Feature feature = e.Node.Tag as Feature;
            if (feature != null)
            {
                // The feature follows the box before any other node is changed.
                feature.InstanceSelected = e.Node.Checked;
                if (e.Node.Checked)
                {
                    // Checking a node checks its whole parent chain; for a top-level node Parent
                    // is null and nothing changes.
                    SelectParentTree(e.Node.Parent);
                }
                else
                {
                    // Unchecking clears the descendants only; the parent chain stays checked.
                    foreach (TreeNode subnode in e.Node.Nodes)
                    {
                        DeSelectChildrenTree(subnode);
                    }
                }
            }
        }


        /// <summary>
        /// Désélectionne ce noeud et tous les enfants
        /// </summary>
        private void DeSelectChildrenTree(TreeNode node)
        {
            // Changing Checked from code raises AfterCheck for this node too, so the handler runs
            // again for it during the walk.
            node.Checked = false;
            ((Feature)node.Tag).InstanceSelected = false;

            foreach (TreeNode subnode in node.Nodes)
            {
                DeSelectChildrenTree(subnode);
            }
        }

        /// <summary>
        /// Selectionne tous les noeuds parents
        /// </summary>
        /// <param name="node"></param>
        private void SelectParentTree(TreeNode node)
        {
            while (node != null)
            {
                // As when clearing children, each change of Checked here raises AfterCheck for
                // that parent as well.
                node.Checked = true;
                ((Feature)node.Tag).InstanceSelected = true;
                node = node.Parent;
            }
        }
    }
}
