/*
 * Gives a WPF main window a rounded clip region, left-button dragging and edge auto-hide. The
 * constructor wires Loaded, SizeChanged and MouseDown: the region is rebuilt from the DPI-scaled
 * size on load and on each resize, and a 50 ms timer starts on load when IsAutoHide is set. Each
 * move made while the window is visible records in _Location which screen edge or corner it
 * touches. Each timer tick then calls ShowWindow or HideWindow depending on whether the cursor is
 * over the window, and both use _Location and _IsHidden to park the window with a thin strip
 * showing or bring it back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Threading;
namespace Solredex.CC.MainWindowContorl
{
	/// <summary>
	/// Derived windows inherit this behaviour; IsAutoHide must be set before Loaded fires, since
	/// the timer is created only in the Loaded handler.
	/// </summary>
	public class BaseMainWindow : Window
	{
		#region constant
		/// <summary>
		/// In WPF units; e.g. a 300-high window docked at the top moves to Top = 3 - 300 = -297, so
		/// units 0 to 3 stay visible for the cursor to reach.
		/// </summary>
		const int BORDER = 3;		//在自动隐藏时主窗口的入出界。
		const int AUTOHIDETIME = 50;	//自动隐藏计时器
		#endregion

		#region API定义
		public const int GWL_STYLE = -16;
		public const long LWA_ALPHA = 0x00000002;

		#region Structure
		/// <summary>
		/// Two ints in declaration order, the layout GetCursorPos fills with the cursor position in
		/// device pixels.
		/// </summary>
		public struct POINT
		{
			public int x;
			public int y;
			public POINT(int x, int y)
			{
				this.x = x;
				this.y = y;
			}
		}
		/// <summary>
		/// 主窗口停靠顺序
		/// </summary>
		///
		enum Location
		{
			None = 0x00,
			Top = 0x01,
			Left = 0x02,
			Right = 0X03,
			LeftTop = 0X04,
			RightTop = 0X05,
			Bottom = 0x06,
			LeftBottom = 0x07,
			RightBottom = 0x08,
		}

		#region Function
		[DllImport("User32.dll", EntryPoint = "SetWindowRgn")]
		public static extern int SetWindowRgn(IntPtr handle, IntPtr handleRegion, bool regraw);
		[DllImport("gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
		public static extern IntPtr CreateRoundRectRgn(int x1, int y1, int x2, int y2, int width, int height);
		[DllImport("User32.dll", EntryPoint = "GetWindowLong")]
		public static extern long GetWindowLong(IntPtr handle, int style);
		[DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool GetCursorPos(out POINT pt);
		#endregion
		#endregion

		#region Member
		/// <summary>
		/// Edge or corner the window last touched while visible; HideWindow and ShowWindow read it,
		/// and None turns auto-hide into a no-op.
		/// </summary>
		private Location _Location;
		public bool IsAutoHide;         // 程序开始启动时否自动隐藏

		/// <summary>
		/// Keeps HideWindow and ShowWindow from acting again on later ticks and stops
		/// OnLocationChanged from reclassifying the parked window.
		/// </summary>
		private bool _IsHidden;                     // 是不是已隐藏了
		/// <summary>
		/// Each tick divides the cursor position by the DPI scale and compares it with the window
		/// bounds, showing the window if inside and hiding it otherwise; e.g. at scale 1.5 a cursor
		/// at x = 300 pixels is 200 units.
		/// </summary>
		private DispatcherTimer _AutoHideTimer;     // 自动隐藏定时器
		#endregion
		#endregion

		#region Constructor
		public BaseMainWindow()
			: base()
		{
			Loaded += (sender, e) =>
			{
				IntPtr hWindow = new WindowInteropHelper(this).Handle;
				long v_WindowLong = GetWindowLong(hWindow, GWL_STYLE);
				// The region is built from ActualWidth and ActualHeight scaled to device pixels, so it
				// has to be rebuilt whenever the size changes; a rounded rectangle with 12 by 12
				// corner ellipses clips the window.
				DpiScale v_Dpi = VisualTreeHelper.GetDpi(this);
				SetWindowRgn(hWindow, CreateRoundRectRgn(0, 0, Convert.ToInt32(base.ActualWidth * v_Dpi.DpiScaleX), Convert.ToInt32(base.ActualHeight * v_Dpi.DpiScaleY), 12, 12), true);

				if (IsAutoHide)
				{
					_AutoHideTimer = new DispatcherTimer();
					_AutoHideTimer.Interval = TimeSpan.FromMilliseconds(AUTOHIDETIME);
					_AutoHideTimer.Tick += new EventHandler(AutoHideTimer_Tick);
					_AutoHideTimer.Start();
					// Stops polling when the window closes so no further ticks fire.
					Closed += (s, a) => _AutoHideTimer.Stop();
				}
			};

			// Same formula as at load; e.g. 400 by 300 units at scale 1.25 gives a 500 by 375
			// pixel region.
			SizeChanged += (sender, e) =>
			{
				IntPtr hWindow = new WindowInteropHelper(this).Handle;
				DpiScale v_Dpi = VisualTreeHelper.GetDpi(this);
				SetWindowRgn(hWindow, CreateRoundRectRgn(0, 0, Convert.ToInt32(base.ActualWidth * v_Dpi.DpiScaleX), Convert.ToInt32(base.ActualHeight * v_Dpi.DpiScaleY), 12, 12), true);
			};
			this.MouseDown += new MouseButtonEventHandler(BaseMainWindow_MouseDown);
		}
		#endregion

		#region 事件
		/// <summary>
		/// 拖动主窗口事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BaseMainWindow_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove needs the left button held down, so presses of other buttons are ignored.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		/// <summary>
		/// 计时器事件(光标来到主窗口上方是,恢复主窗口)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AutoHideTimer_Tick(object sender, EventArgs e)
		{
			// 声明坐标类型
			POINT v_Point;
			// The cursor comes in device pixels; Left, Top and the sizes are in WPF units.
			DpiScale v_Dpi = VisualTreeHelper.GetDpi(this);

			// 获取光标坐标
			if (!GetCursorPos(out v_Point)) { return; }
			else
				if (v_Point.x / v_Dpi.DpiScaleX >= this.Left &&
					v_Point.x / v_Dpi.DpiScaleX <= this.Left + this.ActualWidth &&
					v_Point.y / v_Dpi.DpiScaleY >= Top &&
					v_Point.y / v_Dpi.DpiScaleY <= Top + this.ActualHeight)
					this.ShowWindow();
				else
					HideWindow();
		}

		/// <summary>
		/// Move事件
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLocationChanged(EventArgs e)
		{
			// While hidden, moves leave _Location alone, so the edge recorded before hiding is the
			// one ShowWindow restores. Corners are tested before single edges, so a window at Top
			// = 0, Left = 0 gets LeftTop rather than Top; a window touching no edge gets None.
			if (!_IsHidden)
			{
				// 窗口停靠位置可能有9种，分别是。Top,Left,Right,LeftTop,LeftBottom，RightTop,RightBottom,
				if (Top <= 0 && Left <= 0) { _Location = Location.LeftTop; }
				else if (Top <= 0 && Left >= SystemParameters.WorkArea.Width - ActualWidth)
				{ _Location = Location.RightTop; }
				else if (Left <= 0 && Top >= SystemParameters.WorkArea.Height - ActualHeight)
				{ _Location = Location.LeftBottom; }
				else if (Top >= SystemParameters.WorkArea.Height - ActualHeight && Left >= SystemParameters.WorkArea.Width - ActualWidth)
				{ _Location = Location.RightBottom; }
				else if (Top <= 0) { _Location = Location.Top; }
				else if (Left <= 0) { _Location = Location.Left; }
				else if (Left > SystemParameters.WorkArea.Width - ActualWidth) { _Location = Location.Right; }
				else if (Top >= SystemParameters.WorkArea.Height - ActualHeight) { _Location = Location.Bottom; }
				else { _Location = Location.None; }
			}
			// The base call raises LocationChanged only after _Location has been updated.
			base.OnLocationChanged(e);
		}

		/// <summary>
		/// 显示主窗口
		/// </summary>
		private void ShowWindow()
		{
			// Each case moves the window flush with its edge before clearing _IsHidden, so those
			// moves run while still flagged hidden and leave _Location unchanged.
			if (_IsHidden)
				switch (_Location)
				{
					case Location.None: break;
					case Location.Top: Top = 0; _IsHidden = false; UpdateLayout(); break;
					case Location.LeftTop: Top = 0; Left = 0; _IsHidden = false; UpdateLayout(); break;
					case Location.RightTop: Left = SystemParameters.WorkArea.Width - ActualWidth; Top = 0; _IsHidden = false; UpdateLayout(); break;
					case Location.Left: Left = 0; _IsHidden = false; UpdateLayout(); break;
					case Location.Right: Left = SystemParameters.WorkArea.Width - this.ActualWidth; _IsHidden = false; UpdateLayout(); break;
					case Location.Bottom: Top = SystemParameters.WorkArea.Height - ActualHeight; _IsHidden = false; UpdateLayout(); break;
					// Only Left is reset for the bottom corners because HideWindow already keeps
					// Top at WorkArea.Height - ActualHeight for them.
					case Location.LeftBottom: Left = 0; _IsHidden = false; UpdateLayout(); break;
					case Location.RightBottom: Left = SystemParameters.WorkArea.Width - ActualWidth; _IsHidden = false; UpdateLayout(); break;
					default: break;
				}
		}

		/// <summary>
		/// 隐藏主窗口
		/// </summary>
		private void HideWindow()
		{
			// The window slides past its recorded edge until BORDER units remain, and _IsHidden is
			// set so following ticks with the cursor outside do not move it again.
			if (!_IsHidden)
				switch (_Location)
				{ //只设置停靠Top、Left、Right、Bottom、LeftTop、LeftBottom、RightTop、RightBottom自动隐藏支持，其他不支持
					case Location.None: break;
					case Location.Top: Top = BORDER - ActualHeight; _IsHidden = true; break;
					// Top corners slide up out of view while bottom corners slide sideways.
					case Location.LeftTop: Top = BORDER - ActualHeight; Left = 0; _IsHidden = true; break;
					case Location.RightTop: Left = SystemParameters.WorkArea.Width - ActualWidth; Top = BORDER - ActualHeight; _IsHidden = true; break;
					case Location.Left: Left = BORDER - ActualWidth; _IsHidden = true; break;
					// E.g. with a 1920-wide work area Left becomes 1917, leaving 3 units on
					// screen.
					case Location.Right: Left = SystemParameters.WorkArea.Width - BORDER; _IsHidden = true; _AutoHideTimer.Start(); break;
					case Location.Bottom: Top = SystemParameters.WorkArea.Height - BORDER; _IsHidden = true; break;
					case Location.LeftBottom: Left = BORDER - ActualWidth; Top = SystemParameters.WorkArea.Height - ActualHeight; _IsHidden = true; break;
					case Location.RightBottom: Left = SystemParameters.WorkArea.Width - BORDER; Top = SystemParameters.WorkArea.Height - ActualHeight; _IsHidden = true; break;
					default: break;
				}
		}
		#endregion
	}
}
