/*
 * Draws each tab itself and adds a close box to the selected tab, removing that page on a left
 * click unless a TabClosing handler cancels. The constructor switches the control to owner drawing
 * and hooks DrawItem and MouseDown. OnDrawItem paints the background, border and trimmed text, and
 * for the selected tab it also records the close box bounds in _closeButtonRect, which OnMouseDown
 * later hit-tests. The close box is neither drawn nor clickable while only one page remains.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace E_START_CENTER
{
    /// <summary>
    /// タブの閉じるボタン機能を持つカスタムTabControl。
    /// </summary>
    public class CloseableTabControl : TabControl
    {
        /// <summary>
        /// 閉じるボタンの領域。
        /// </summary>
        private Rectangle _closeButtonRect;
        
        /// <summary>
        /// 閉じるボタンのサイズ。
        /// </summary>
        private int _closeButtonSize = 16;
        
        /// <summary>
        /// 閉じるボタンのマージン。
        /// </summary>
        private int _closeButtonMargin = 4;
        
        /// <summary>
        /// タブが閉じられる前に発生するイベント。
        /// </summary>
        public event EventHandler<TabClosingEventArgs> TabClosing;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public CloseableTabControl()
        {
            // オーナードローを有効にして、カスタム描画を可能にする
            this.DrawMode = TabDrawMode.OwnerDrawFixed;
            // Both handlers are attached once for the control's lifetime. OnMouseDown depends on
            // OnDrawItem having run for the current selection, because the hit box is only set
            // during painting.
            this.DrawItem += OnDrawItem;
            this.MouseDown += OnMouseDown;
        }

        /// <summary>
        /// タブアイテムを描画する。
        /// </summary>
        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                // Indexes outside the page list are ignored, so TabPages[e.Index] cannot throw.
                if (e.Index < 0 || e.Index >= TabPages.Count)
                    return;

                TabPage page = TabPages[e.Index];
                Rectangle tabRect = GetTabRect(e.Index);
                
                // タブの背景を描画
                bool isSelected = SelectedIndex == e.Index;
                using (Brush backgroundBrush = new SolidBrush(
                    isSelected ? SystemColors.Window : SystemColors.Control))
                {
                    e.Graphics.FillRectangle(backgroundBrush, tabRect);
                }

                // タブの境界線を描画
                using (Pen borderPen = new Pen(SystemColors.ControlDark))
                {
                    e.Graphics.DrawRectangle(borderPen, tabRect);
                }

                // タブのテキストを描画（閉じるボタンの幅を考慮して短くする）
                string tabText = page.Text;
                using (Brush textBrush = new SolidBrush(SystemColors.ControlText))
                {
                    // Every tab's text box leaves room for the close box. With a 16 px box and a 4
                    // px margin the width shrinks by 16 + 12 = 28, so a 120 px tab gets 92 px of
                    // text starting at X+4, and 4 px is taken off the top and the bottom.
                    Rectangle textRect = new Rectangle(
                        tabRect.X + 4, 
                        tabRect.Y + 4, 
                        tabRect.Width - _closeButtonSize - _closeButtonMargin * 3, 
                        tabRect.Height - 8);
                    
                    // EllipsisCharacter trimming shortens a long title to fit the reduced box
                    // instead of letting it run under the close box.
                    StringFormat format = new StringFormat
                    {
                        Alignment = StringAlignment.Near,
                        LineAlignment = StringAlignment.Center,
                        Trimming = StringTrimming.EllipsisCharacter
                    };
                    
                    e.Graphics.DrawString(tabText, this.Font, textBrush, textRect, format);
                    format.Dispose();
                }

                // 閉じるボタン（X）を描画
                if (isSelected && TabPages.Count > 1) // 最後のタブは閉じられない
                {
                    // The box sits 4 px in from the tab's right edge and is centred vertically.
                    // For a tab at Y=2 with height 24, the box's Y is 2 + (24 - 16) / 2 = 6. The
                    // stored rectangle keeps its last value whenever a tab is drawn without a box.
                    _closeButtonRect = new Rectangle(
                        tabRect.Right - _closeButtonSize - _closeButtonMargin,
                        tabRect.Y + (tabRect.Height - _closeButtonSize) / 2,
                        _closeButtonSize,
                        _closeButtonSize);

                    DrawCloseButton(e.Graphics, _closeButtonRect);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"CloseableTabControl.OnDrawItem エラー: {ex.Message}");
            }
        }
        
        /// <summary>
        /// 閉じるボタンを描画する。
        /// </summary>
        private void DrawCloseButton(Graphics graphics, Rectangle rect)
        {
            // ボタンの背景
            using (Brush backgroundBrush = new SolidBrush(Color.FromArgb(200, 200, 200)))
            {
                // A light grey square sits behind the cross.
                graphics.FillRectangle(backgroundBrush, rect);
            }
            
            // Xのペンを作成
            using (Pen crossPen = new Pen(Color.Black, 2))
            {
                // Each stroke starts and ends 4 px inside the box, so on a 16 px box the X spans 8
                // px in each direction.
                int padding = 4;
                // 左上から右下への線
                graphics.DrawLine(crossPen, 
                    rect.Left + padding, rect.Top + padding, 
                    rect.Right - padding, rect.Bottom - padding);
                
                // 右上から左下への線
                graphics.DrawLine(crossPen, 
                    rect.Right - padding, rect.Top + padding, 
                    rect.Left + padding, rect.Bottom - padding);
            }
        }
        
        /// <summary>
        /// マウスダウンイベントを処理する。
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Only a left press can close a tab. The test needs more than one page, needs the
                // stored box to lie inside the selected tab's current bounds (so a box recorded
                // for another tab or an old position is ignored), and needs the press to land
                // inside that box.
                if (e.Button == MouseButtons.Left)
                {
                    // 閉じるボタンがクリックされたかチェック
                    // （最後のタブは閉じられない。ボタンの領域は選択中のタブに描画したものだけが有効）
                    if (TabPages.Count > 1 && GetTabRect(SelectedIndex).Contains(_closeButtonRect)
                        && _closeButtonRect.Contains(e.Location))
                    {
                        int tabIndex = SelectedIndex;
                        if (tabIndex >= 0)
                        {
                            var args = new TabClosingEventArgs(tabIndex, TabPages[tabIndex]);
                            // Handlers receive the index and the page and may set Cancel. Only
                            // Cancel is read back, and the page removed is the one at the index
                            // captured above.
                            TabClosing?.Invoke(this, args);

                            if (!args.Cancel)
                            {
                                TabPages.RemoveAt(tabIndex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as GetTabRect rejecting an invalid selected index, is only
                // written to the debug output.
                System.Diagnostics.Debug.WriteLine($"CloseableTabControl.OnMouseDown エラー: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// タブ閉じるイベントの引数。
    /// </summary>
    public class TabClosingEventArgs : EventArgs
    {
        /// <summary>
        /// 閉じられるタブのインデックス。
        /// </summary>
        public int TabIndex { get; set; }
        
        /// <summary>
        /// 閉じられるタブページ。
        /// </summary>
        public TabPage TabPage { get; set; }
        
        /// <summary>
        /// 閉じる操作をキャンセルするかどうか。
        /// </summary>
        public bool Cancel { get; set; }
        
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public TabClosingEventArgs(int tabIndex, TabPage tabPage)
        {
            // Cancel starts false, so a close goes ahead unless some handler sets it.
            TabIndex = tabIndex;
            TabPage = tabPage;
            Cancel = false;
        }
    }
}
