using System;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// Asks for the target of a link: an address typed in, or a topic of the project picked from
	/// its sources, item types and items.
	/// </summary>
	public partial class HyperlinkDialog : Form
	{
		public HyperlinkDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The address, or "#" and the topic reference of the picked topic (for example
		/// "#Elements.shop#order", see Source.GenerateTopicReference): the editor stores a link to
		/// "#name" as a link to the topic name, which the build turns into a link to that topic.
		/// </summary>
		public string HyperLink
		{
			get { return mAddressBox.Text.Trim(); }
		}

		/// <summary>
		/// Lists the project's topics: each source, its item types and their items.
		/// </summary>
		public void Bind(ISettings project)
		{
			mTopicTree.Nodes.Clear();
			foreach (Source source in project.Sources)
			{
				TreeNode sourceNode = mTopicTree.Nodes.Add(source.Name);
				sourceNode.Tag = source.GenerateTopicReference();
				foreach (string itemType in source.GetTopLevelItemTypes())
				{
					TreeNode typeNode = sourceNode.Nodes.Add(itemType);
					typeNode.Tag = source.GenerateTopicReference(itemType);
					foreach (IDescribable item in source.GetTopLevelItems(itemType))
					{
						if (!item.Exclude)
						{
							typeNode.Nodes.Add(item.Name).Tag = source.GenerateTopicReference(item);
						}
					}
				}
			}
		}

		private void mTopicTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			mAddressBox.Text = "#" + e.Node.Tag;
		}

		private void mAddressBox_TextChanged(object sender, EventArgs e)
		{
			mOkayButton.Enabled = HyperLink.Length > 0;
		}
	}
}
