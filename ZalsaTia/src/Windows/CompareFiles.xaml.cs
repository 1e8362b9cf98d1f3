/*
 * Shows two texts side by side with DiffPlex, colouring each line by its change type and marking
 * changed words within modified lines. DoCompare builds a side-by-side diff model and turns each
 * pane into a Border around a ScrollViewer that holds a ListBox of coloured rows. It places the
 * new pane in grid column 0 and the old pane in column 1, then paints a map of all changes onto
 * the vertical scrollbar background. The separate scrollbars CompSbVert and CompSbHoriz drive both
 * panes together: their handlers turn the bar position into a fraction and apply it to each pane's
 * scroll range. CurrMaxRows and the two pane fields are shared state set by DoCompare and read by
 * the size and scroll handlers, which do nothing until the panes exist.
 */
using DiffPlex;
using DiffPlex.DiffBuilder.Model;
using DiffPlex.DiffBuilder;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Media;

namespace ZalsaTia.Windows
{
    public partial class CompareFiles : Window
    {
        /// <summary>
        /// Largest line count of the two panes, set while DoCompare runs. The vertical bar gives
        /// each row 20 units of range, so 150 rows yields a maximum of 3000.
        /// </summary>
        public int CurrMaxRows;

        SolidColorBrush B_Border = new SolidColorBrush(Colors.LightGray);
        Thickness T_Border = new Thickness(0.5);
        Thickness M_TBs = new Thickness(0);
        Thickness P_TBs = new Thickness(0);
        Thickness Z_Margin = new Thickness(0);

        /// <summary>
        /// Row backgrounds, one per DiffPlex change type. Each is applied to both the ListBoxItem
        /// and the line Border, so the whole row shows the same colour.
        /// </summary>
        SolidColorBrush B_Modified = new SolidColorBrush(Color.FromRgb(224, 224, 160));
        SolidColorBrush B_Inserted = new SolidColorBrush(Color.FromRgb(192, 255, 192));
        SolidColorBrush B_Deleted = new SolidColorBrush(Color.FromRgb(255, 192, 192));
        SolidColorBrush B_Imaginary = new SolidColorBrush(Color.FromRgb(255, 224, 255));
        SolidColorBrush B_Normal = new SolidColorBrush(Color.FromRgb(255, 255, 255));

        SolidColorBrush B_Transparent = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// Stronger tints used for changed sub-pieces inside a line and for the change marks on the
        /// scrollbar. Normal is transparent, so unchanged text shows the row colour beneath it.
        /// </summary>
        SolidColorBrush TB_Modified = new SolidColorBrush(Color.FromRgb(224, 224, 128));
        SolidColorBrush TB_Inserted = new SolidColorBrush(Color.FromRgb(128, 224, 128));
        SolidColorBrush TB_Deleted = new SolidColorBrush(Color.FromRgb(224, 096, 096));
        SolidColorBrush TB_Imaginary = new SolidColorBrush(Color.FromRgb(240, 224, 240));
        SolidColorBrush TB_Normal = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// Font size applied to each TextBlock as it is created. Changing it after DoCompare leaves
        /// existing lines as they are.
        /// </summary>
        public double TextSize = 10;

        /// <summary>
        /// Outer Borders of the two panes. The scroll and size handlers cast them back to Border
        /// and take the ScrollViewer child, so they depend on the shape ProcessDiffModel builds.
        /// </summary>
        UIElement NewFileDisplay;
        UIElement OldFileDisplay;

        public CompareFiles(string file1, string file2)
        {
            // InitializeComponent has to run first because DoCompare adds to CompView and
            // configures the scrollbars declared in the markup.
            InitializeComponent();

            DoCompare(file1, file2);
        }

        /// <summary>
        /// Recomputes both scrollbar maximums after a layout change. Each becomes the largest of
        /// the row estimate and the extents and viewports of both panes, so the bar covers
        /// whichever pane scrolls furthest. Starting at 1 keeps the maximum positive, which the
        /// scroll handlers need before dividing by it. Example: 150 rows gives 3000, and if the new
        /// pane's extent is 3200 the maximum becomes 3200.
        /// </summary>
        private void CompView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if ((NewFileDisplay != null) && (OldFileDisplay != null))
            {
                ScrollViewer svNew = (NewFileDisplay as Border).Child as ScrollViewer;
                ScrollViewer svOld = (OldFileDisplay as Border).Child as ScrollViewer;

                double vertmax = 1;

                if (CurrMaxRows > 0)
                {
                    vertmax = CurrMaxRows * 20;
                }

                if (svNew.ExtentHeight > vertmax)
                {
                    vertmax = svNew.ExtentHeight;
                }

                if (svNew.ViewportHeight > vertmax)
                {
                    vertmax = svNew.ViewportHeight;
                }

                if (svOld.ExtentHeight > vertmax)
                {
                    vertmax = svOld.ExtentHeight;
                }

                if (svOld.ViewportHeight > vertmax)
                {
                    vertmax = svOld.ViewportHeight;
                }

                CompSbVert.Maximum = vertmax;

                double horizmax = 1;

                if (svNew.ExtentWidth > horizmax)
                {
                    horizmax = svNew.ExtentWidth;
                }

                if (svNew.ViewportWidth > horizmax)
                {
                    horizmax = svNew.ViewportWidth;
                }

                if (svOld.ExtentWidth > horizmax)
                {
                    horizmax = svOld.ExtentWidth;
                }

                if (svOld.ViewportWidth > horizmax)
                {
                    horizmax = svOld.ViewportWidth;
                }

                CompSbHoriz.Maximum = horizmax;
            }
        }

        /// <summary>
        /// BuildDiffModel takes the old text first, so file2 becomes the old (right) pane and file1
        /// the new (left) pane. Passing false keeps whitespace differences significant. The two
        /// strings are diffed as text.
        /// </summary>
        private void DoCompare(string file1, string file2)
        {
            var builder = new SideBySideDiffBuilder(null);
            SideBySideDiffModel model = builder.BuildDiffModel(file2, file1, false);

            // Reset before ProcessDiffModel runs, since that method raises CurrMaxRows as it
            // counts rows. After both panes are built it holds the larger line count.
            CurrMaxRows = 0;

            OldFileDisplay = ProcessDiffModel(model.OldText);
            Grid.SetColumn(OldFileDisplay, 1);
            Grid.SetRow(OldFileDisplay, 1);
            CompView.Children.Add(OldFileDisplay);
            if (model.OldText.Lines.Count > CurrMaxRows)
            {
                CurrMaxRows = model.OldText.Lines.Count;
            }

            NewFileDisplay = ProcessDiffModel(model.NewText);
            Grid.SetColumn(NewFileDisplay, 0);
            Grid.SetRow(NewFileDisplay, 1);
            CompView.Children.Add(NewFileDisplay);
            if (model.NewText.Lines.Count > CurrMaxRows)
            {
                CurrMaxRows = model.NewText.Lines.Count;
            }

            // 20 scroll units per row is a row-height estimate that CompView_SizeChanged later
            // replaces with measured extents. The horizontal maximum of 100 likewise holds only
            // until the first size change.
            CompSbVert.Maximum = CurrMaxRows * 20;
            CompSbVert.SmallChange = 50;
            CompSbHoriz.Maximum = 100;
            CompSbHoriz.SmallChange = 10;

            CompSbVert.Foreground = new SolidColorBrush(Colors.Black);
            CompSbHoriz.Foreground = new SolidColorBrush(Colors.Black);

            // The overview brush is built only when the new pane has lines, so an empty comparison
            // keeps the bar's default background.
            if (model.NewText.Lines.Count > 0)
            {
                CompSbVert.Background = MakeScrollbarBrush(model.NewText, model.OldText);
            }

        }

        /// <summary>
        /// Renders one pane as a ListBox row per DiffPiece, inside a ScrollViewer with both bars
        /// always visible, wrapped in a Border. Rows keep the diff's order, so the two panes line
        /// up row for row when their line lists match.
        /// </summary>
        private UIElement ProcessDiffModel(DiffPaneModel ssdp)
        {
            int row = 0;

            Border outer = new Border();
            ScrollViewer osv = new ScrollViewer();
            osv.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            osv.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            osv.CanContentScroll = true;

            ListBox lb = new ListBox();

            foreach (DiffPiece dp in ssdp.Lines)
            {
                ListBoxItem lbi = new ListBoxItem();
                lbi.Margin = Z_Margin;

                // Types outside these five leave the item's default background.
                switch (dp.Type)
                {
                    case ChangeType.Unchanged:
                        lbi.Background = B_Normal;
                        break;
                    case ChangeType.Modified:
                        lbi.Background = B_Modified;
                        break;
                    case ChangeType.Inserted:
                        lbi.Background = B_Inserted;
                        break;
                    case ChangeType.Deleted:
                        lbi.Background = B_Deleted;
                        break;
                    case ChangeType.Imaginary:
                        lbi.Background = B_Imaginary;
                        break;
                }

                Border bord = ProcessLine(dp);
                bord.Margin = Z_Margin;
                lbi.Content = bord;
                lb.Items.Add(lbi);
                // Counting rows here raises CurrMaxRows to this pane's length even before
                // DoCompare compares the counts.
                row++;
                if (row > CurrMaxRows)
                {
                    CurrMaxRows++;
                }
            }

            osv.Content = lb;

            outer.Child = osv;

            return outer;
        }

        /// <summary>
        /// Wraps one line's content in a Border coloured by change type. With zero thickness, the
        /// light grey border brush draws nothing visible.
        /// </summary>
        private Border ProcessLine(DiffPiece piece)
        {
            Border border = new Border();
            border.BorderBrush = B_Border;
            border.BorderThickness = Z_Margin;

            switch (piece.Type)
            {
                case ChangeType.Unchanged:
                    border.Background = B_Normal;
                    break;
                case ChangeType.Modified:
                    border.Background = B_Modified;
                    break;
                case ChangeType.Inserted:
                    border.Background = B_Inserted;
                    break;
                case ChangeType.Deleted:
                    border.Background = B_Deleted;
                    break;
                case ChangeType.Imaginary:
                    border.Background = B_Imaginary;
                    break;
            }

            border.Child = buildDisplayLine(piece);

            return border;
        }

        /// <summary>
        /// Chooses how a line's text is drawn. Modified lines are split into DiffPlex sub-pieces
        /// laid out left to right, so only the changed parts get a stronger tint. Inserted, deleted
        /// and imaginary lines become one highlighted TextBlock, and unchanged or any other type
        /// get a plain TextBlock.
        /// </summary>
        private UIElement buildDisplayLine(DiffPiece piece)
        {
            switch (piece.Type)
            {
                case ChangeType.Unchanged:
                    return new TextBlock { Text = piece.Text, FontSize = TextSize };
                case ChangeType.Modified:
                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    // Each sub-piece keeps its own change type, so unchanged words in a modified
                    // line stay untinted while changed ones are bold and coloured.
                    foreach (DiffPiece dp in piece.SubPieces)
                    {
                        sp.Children.Add(buildSubPiece(dp));
                    }
                    return sp;
                case ChangeType.Inserted:
                    return buildSubPiece(piece);
                case ChangeType.Deleted:
                    return buildSubPiece(piece);
                case ChangeType.Imaginary:
                    return buildSubPiece(piece);
                default:
                    return new TextBlock { Text = piece.Text, FontSize = TextSize };
            }
        }

        /// <summary>
        /// Makes a TextBlock with zero margin and padding so adjacent sub-pieces sit flush.
        /// Modified, inserted and deleted text is bold on its tint, and imaginary filler is tinted
        /// but not bold. Unchanged text and unknown types are returned plain.
        /// </summary>
        private TextBlock buildSubPiece(DiffPiece subpiece)
        {
            TextBlock tb = new TextBlock();
            tb.Text = subpiece.Text;
            tb.FontSize = TextSize;
            tb.Margin = M_TBs;
            tb.Padding = P_TBs;

            switch (subpiece.Type)
            {
                case ChangeType.Unchanged:
                    return tb;
                case ChangeType.Modified:
                    tb.Background = TB_Modified;
                    tb.FontWeight = FontWeights.Bold;
                    return tb;
                case ChangeType.Inserted:
                    tb.Background = TB_Inserted;
                    tb.FontWeight = FontWeights.Bold;
                    return tb;
                case ChangeType.Deleted:
                    tb.Background = TB_Deleted;
                    tb.FontWeight = FontWeights.Bold;
                    return tb;
                case ChangeType.Imaginary:
                    tb.Background = TB_Imaginary;
                    return tb;
            }

            return tb;
        }

        /// <summary>
        /// Draws a map of every line's change type into a VisualBrush for the vertical scrollbar
        /// background. The canvas is 1 unit wide and maxrecs tall, and each line becomes a
        /// horizontal stroke at y equal to its index. The new pane's marks fill the left half (0 to
        /// 0.5) and the old pane's the right half (0.5 to 1). The brush stretches the canvas over
        /// the bar, so with 300 lines on a 600-pixel bar each line covers about 2 pixels.
        /// </summary>
        private Brush MakeScrollbarBrush(DiffPaneModel newText, DiffPaneModel oldText)
        {

            // The canvas height ends as the old pane's line count when it has lines, otherwise the
            // new pane's. With no lines at all it stays 0.
            int maxrecs = 0;
            if ((newText != null) && (newText.Lines.Count > 0))
            {
                maxrecs = newText.Lines.Count;
            }
            if ((oldText != null) && (oldText.Lines.Count > 0))
            {
                maxrecs = oldText.Lines.Count;
            }

            VisualBrush sb = new VisualBrush();

            Canvas c = new Canvas() { Width = 1, Height = maxrecs, Background = new SolidColorBrush(Colors.AliceBlue) };

            if (newText != null)
            {

                int row = 0;
                foreach (DiffPiece dp in newText.Lines)
                {
                    Path myPath = new Path();
                    myPath.StrokeThickness = 1;

                    // Unchanged lines get a transparent stroke so the AliceBlue background shows
                    // through. Only changed lines leave a visible mark.
                    switch (dp.Type)
                    {
                        case ChangeType.Unchanged:
                            myPath.Stroke = B_Transparent;
                            break;
                        case ChangeType.Modified:
                            myPath.Stroke = TB_Modified;
                            break;
                        case ChangeType.Inserted:
                            myPath.Stroke = TB_Inserted;
                            break;
                        case ChangeType.Deleted:
                            myPath.Stroke = TB_Deleted;
                            break;
                        case ChangeType.Imaginary:
                            myPath.Stroke = TB_Imaginary;
                            break;
                    }

                    Point p1 = new Point(0, row);
                    Point p2 = new Point(0.5, row);

                    PathGeometry pg = new PathGeometry();
                    PathFigure pf = new PathFigure() { StartPoint = p1, IsClosed = false };
                    LineSegment ls = new LineSegment(p2, true);
                    pf.Segments.Add(ls);
                    pg.Figures.Add(pf);

                    myPath.Data = pg;

                    // Position comes from the geometry's own coordinates, so every path sits at
                    // the canvas origin.
                    Canvas.SetTop(myPath, 0);
                    Canvas.SetLeft(myPath, 0);

                    c.Children.Add(myPath);

                    row++;
                }
            }

            if (oldText != null)
            {
                int row = 0;
                foreach (DiffPiece dp in oldText.Lines)
                {
                    Path myPath = new Path();
                    myPath.StrokeThickness = 1;

                    switch (dp.Type)
                    {
                        case ChangeType.Unchanged:
                            myPath.Stroke = B_Transparent;
                            break;
                        case ChangeType.Modified:
                            myPath.Stroke = TB_Modified;
                            break;
                        case ChangeType.Inserted:
                            myPath.Stroke = TB_Inserted;
                            break;
                        case ChangeType.Deleted:
                            myPath.Stroke = TB_Deleted;
                            break;
                        case ChangeType.Imaginary:
                            myPath.Stroke = TB_Imaginary;
                            break;
                    }

                    // Old-pane marks use the right half of the width, so marks for the same row of
                    // both panes appear side by side at the same height.
                    Point p1 = new Point(0.5, row);
                    Point p2 = new Point(1, row);

                    PathGeometry pg = new PathGeometry();
                    PathFigure pf = new PathFigure() { StartPoint = p1, IsClosed = false };
                    LineSegment ls = new LineSegment(p2, true);
                    pf.Segments.Add(ls);
                    pg.Figures.Add(pf);

                    myPath.Data = pg;

                    Canvas.SetTop(myPath, 0);
                    Canvas.SetLeft(myPath, 0);

                    c.Children.Add(myPath);

                    row++;
                }

            }

            sb.Visual = c;
            // With TileMode None the canvas is drawn once and stretched, not repeated.
            sb.TileMode = TileMode.None;

            return sb;
        }

        private void CompSV_Scroll(object sender, ScrollEventArgs e)
        {

        }

        /// <summary>
        /// Turns the bar value into a fraction of its maximum and applies that fraction to each
        /// pane. When a pane's content is taller than its viewport, the fraction is taken of the
        /// scrollable distance, extent minus viewport. Example: value 750 of 3000 gives 0.25, and
        /// with extent 2000 and viewport 400 the distance is 1600, so the pane scrolls to 400.
        /// </summary>
        private void CompSbVert_Scroll(object sender, ScrollEventArgs e)
        {
            // The guard avoids dividing by zero; CompView_SizeChanged keeps the maximum at 1 or
            // more once the panes exist.
            if (CompSbVert.Maximum > 0)
            {

                double vertpcnt = e.NewValue / CompSbVert.Maximum;

                if (NewFileDisplay != null)
                {
                    ScrollViewer sv = (NewFileDisplay as Border).Child as ScrollViewer;

                    if (sv.ViewportHeight >= sv.ExtentHeight)
                    {
                        sv.ScrollToVerticalOffset(sv.ViewportWidth * vertpcnt);
                    }
                    else
                    {
                        double scrolldistance = sv.ExtentHeight - sv.ViewportHeight;
                        sv.ScrollToVerticalOffset(scrolldistance * vertpcnt);

                    }
                }

                if (OldFileDisplay != null)
                {
                    ScrollViewer sv = (OldFileDisplay as Border).Child as ScrollViewer;

                    if (sv.ViewportHeight >= sv.ExtentHeight)
                    {
                        sv.ScrollToVerticalOffset(sv.ViewportWidth * vertpcnt);
                    }
                    else
                    {
                        double scrolldistance = sv.ExtentHeight - sv.ViewportHeight;
                        sv.ScrollToVerticalOffset(scrolldistance * vertpcnt);

                    }

                }

            }

        }

        /// <summary>
        /// Same scheme for horizontal scrolling, but the fraction is multiplied by the pane's full
        /// extent width, or by the viewport width when the content is narrower than the view.
        /// Example: value 25 of 100 with an extent of 1200 scrolls to 300.
        /// </summary>
        private void CompSbHor_Scroll(object sender, ScrollEventArgs e)
        {
            if (CompSbHoriz.Maximum > 0)
            {
                double horizpcnt = e.NewValue / CompSbHoriz.Maximum;

                if (NewFileDisplay != null)
                {
                    ScrollViewer sv = (NewFileDisplay as Border).Child as ScrollViewer;

                    if (sv.ViewportWidth > sv.ExtentWidth)
                    {
                        sv.ScrollToHorizontalOffset(sv.ViewportWidth * horizpcnt);
                    }
                    else
                    {
                        sv.ScrollToHorizontalOffset(sv.ExtentWidth * horizpcnt);
                    }

                }

                if (OldFileDisplay != null)
                {
                    ScrollViewer sv = (OldFileDisplay as Border).Child as ScrollViewer;

                    if (sv.ViewportWidth > sv.ExtentWidth)
                    {
                        sv.ScrollToHorizontalOffset(sv.ViewportWidth * horizpcnt);
                    }
                    else
                    {
                        sv.ScrollToHorizontalOffset(sv.ExtentWidth * horizpcnt);
                    }

                }

            }
        }

    }
}
