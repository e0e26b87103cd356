/*
 * Combo box that draws each item with an image from an ImageList in front of its text. The image
 * index for each item is kept in a dictionary keyed by the item object, so only items added
 * through AddItem, InsertItem or ReplaceItem get an image. Items added straight to Items are drawn
 * as text only. Because the key is the item itself, equal items share one entry: adding a second
 * equal item changes the index for both, and removing either drops it for both.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

public class ComboBoxBase : ComboBox
{
	/// <summary>
	/// Starts as an empty list; its ImageSize width, even with no images, sets the text offset of
	/// every drawn item.
	/// </summary>
	private System.Windows.Forms.ImageList m_imageList = new System.Windows.Forms.ImageList();
	private readonly System.Collections.Generic.Dictionary<object, int> m_imageIndexByItem = new System.Collections.Generic.Dictionary<object, int>();
	
	
	public System.Windows.Forms.ImageList GetImageList()
	{
		return m_imageList;
	}
	public void SetImageList(System.Windows.Forms.ImageList value)
	{
		m_imageList = value;
	}
	public ComboBoxBase() : base()
	{
		// Owner drawing with fixed height is what makes OnDrawItem run.
		DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
	}
	public void AddItem(object item, int imgIndex)
	{
		if (m_imageIndexByItem.ContainsKey(item))
		{
			m_imageIndexByItem[item] = imgIndex;
		}
		else
		{
			m_imageIndexByItem.Add(item, imgIndex);
		}
		Items.Add(item);
	}

	public void RemoveItemAt(int ind)
	{
		// Out-of-range indexes are ignored.
		if (ind < 0 | ind > Items.Count - 1) return;
		m_imageIndexByItem.Remove(Items[ind]);
		Items.RemoveAt(ind);
	}

	public void ReplaceItem(int ind, object item, int imgIndex)
	{
		// ind must be a valid index, since Items[ind] is read first; the old item's entry is
		// dropped before the new one is stored.
		m_imageIndexByItem.Remove(Items[ind]);
		if (m_imageIndexByItem.ContainsKey(item))
		{
			m_imageIndexByItem[item] = imgIndex;
		}
		else
		{
			m_imageIndexByItem.Add(item, imgIndex);
		}
		Items[ind] = item;
	}

	public void InsertItem(int ind, object item, int imgIndex)
	{
		if (m_imageIndexByItem.ContainsKey(item))
		{
			m_imageIndexByItem[item] = imgIndex;
		}
		else
		{
			m_imageIndexByItem.Add(item, imgIndex);
		}
		Items.Insert(ind, item);
	}

	public void ClearItems()
	{
		m_imageIndexByItem.Clear();
		Items.Clear();
	}

	protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
	{
		int imageIndex = 0;
		
		e.DrawBackground();
		System.Drawing.SolidBrush objBrushForegroundColor;
		System.Drawing.SolidBrush objBrushBackgroundColor;

		if (this.Enabled)
		{
			objBrushForegroundColor = new System.Drawing.SolidBrush(e.ForeColor);
			objBrushBackgroundColor = new System.Drawing.SolidBrush(e.BackColor);
		}
		else
		{
			objBrushForegroundColor = new System.Drawing.SolidBrush(System.Drawing.SystemColors.InactiveCaption);
			objBrushBackgroundColor = new System.Drawing.SolidBrush(System.Drawing.SystemColors.Control);
		}

		using (objBrushForegroundColor)
		{
			using (objBrushBackgroundColor)
			{
				// Index -1 draws the edit portion with the control's Text and no image.
				if (e.Index < 0)
				{
					e.Graphics.FillRectangle(objBrushBackgroundColor, e.Bounds);

					e.Graphics.DrawString(this.Text, e.Font, objBrushForegroundColor, e.Bounds.Left + m_imageList.ImageSize.Width + 1, e.Bounds.Top + 1);
				}
				else
				{
					e.Graphics.FillRectangle(objBrushBackgroundColor, e.Bounds);

					if (this.m_imageIndexByItem.ContainsKey(Items[e.Index]))
					{
						imageIndex = this.m_imageIndexByItem[Items[e.Index]];

						// An index outside the image list skips the image, but the text is still
						// placed after the image width so the text lines up.
						if ((this.GetImageList().Images.Count > imageIndex && imageIndex > -1))
						{
							this.GetImageList().Draw(e.Graphics, e.Bounds.Left, e.Bounds.Top, imageIndex);
						}

						e.Graphics.DrawString(Items[e.Index].ToString(), e.Font, objBrushForegroundColor, e.Bounds.Left + m_imageList.ImageSize.Width + 1, e.Bounds.Top + 1);
					}
					else
					{
						e.Graphics.DrawString(Items[e.Index].ToString(), e.Font, objBrushForegroundColor, e.Bounds.Left + m_imageList.ImageSize.Width + 1, e.Bounds.Top + 1);
					}
				}
				// The focus cue goes over the filled background and text.
				e.DrawFocusRectangle();
				// Raises the DrawItem event after the built-in drawing.
				base.OnDrawItem(e);
			}
		}
	}
}
