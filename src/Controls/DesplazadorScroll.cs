/*
 * Drives a horizontal scroll view that rests at a middle offset and moves one page per swipe,
 * counting pages in Posicion. On touch up, the distance dragged since touch down picks a target:
 * the far end, the start, or back to the middle. When the ScrollChanged handler sees an end
 * reached, it updates Posicion, raises PosicionChange, and then two chained timers jump the view
 * to the opposite end and smooth-scroll it back to the middle. The handler is removed before it is
 * added, so it is never attached twice, and it detaches itself at an end. Timer callbacks run view
 * calls through RunOnUiThread.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Views;

namespace NovaSmartPhone.Android.Controls
{
	public class DesplazadorScroll
	{
		public int Posicion;
		/// <summary>
		/// int.MinValue means no gesture is in progress. Down sets it and Up resets it, so an Up
		/// with no prior Down is ignored and a repeated Down keeps the first start.
		/// </summary>
		private int InicialX = int.MinValue;
		private ObservableScrollView horizontalScrollViewPrincipal;
		private NovaActivity mNovaActivity;

		public event EventHandler PosicionChange;

		public int DesplazCambioPanorama, DesplazMin, DesplazMed, DesplazMax;  

		Timer TimerScroll, TimerScroll2;
		int TimerScroll_Desplaz;
		
		public DesplazadorScroll(NovaActivity mNovaActivity, ObservableScrollView horizontalScrollViewPrincipal)
		{
			this.mNovaActivity = mNovaActivity;
			this.horizontalScrollViewPrincipal = horizontalScrollViewPrincipal;
			
			horizontalScrollViewPrincipal.Touch += HorizontalScroll_Touch;
			
			DesplazCambioPanorama = mNovaActivity.SpToRlH(50);
			DesplazMin = 0;
			DesplazMed = mNovaActivity.SpToRlH(mNovaActivity.ScreenWidth / 2);
			DesplazMax = mNovaActivity.SpToRlH((mNovaActivity.ScreenWidth));
			// These assignments replace the screen-width values above, so the middle and end
			// offsets come from the fixed pixel sizes 320 and 640.
			DesplazMed = mNovaActivity.PxToRlH(320);
			DesplazMax = mNovaActivity.PxToRlH(640);
			
			TimerScroll = new Timer(TimerScroll_Callback);
			TimerScroll2 = new Timer(TimerScroll2_Callback);
		}
		
		public void TouchView(View mView)
		{
			mView.Touch += HorizontalScroll_Touch;
		}

		//Pasa a la siguiente pregunta con un desplazamiento suave de 3 cuartos de pantalla
		public void ProximaPregunta()
		{
			horizontalScrollViewPrincipal.ScrollChanged -= horizontalScrollViewPrincipal_ScrollChanged;
			horizontalScrollViewPrincipal.ScrollChanged += horizontalScrollViewPrincipal_ScrollChanged;

			// The target is the middle plus a quarter of the end offset. If DesplazMed were 320
			// and DesplazMax 640, the target would be 480.
			horizontalScrollViewPrincipal.ScrollTo(DesplazMed + DesplazMax / 4, 0);
			//Esperar 0,4 segundos para ver la siguiente opción
			//Aunque el cambio de velocidad proporciona una sensación diferente, hay que volvér a esperar para completar el desplazamiento suave
			Timer TimerProximaPregunta = new Timer(TimerProximaPregunta_Callback);
			// The one-argument Timer constructor passes the timer itself as state, so the callback
			// can dispose it after its first run despite the 400 ms period.
			TimerProximaPregunta.Change(TimeSpan.FromMilliseconds(400), TimeSpan.FromMilliseconds(400));
		}
		void TimerProximaPregunta_Callback(object state)
		{
			mNovaActivity.RunOnUiThread(() => {
				horizontalScrollViewPrincipal.SmoothScrollTo(DesplazMax, 0);
			});
			((Timer)state).Dispose();
		}

		/// <summary>
		/// This handles touches from the scroll view and from every view registered through
		/// TouchView, since both share it.
		/// </summary>
		void HorizontalScroll_Touch(object sender, EventArgs e)
		{
			var s = (global::Android.Views.View.TouchEventArgs)e;
			s.Handled = false;
			if (InicialX == int.MinValue && s.Event.Action == MotionEventActions.Down)
			{
				InicialX = horizontalScrollViewPrincipal.ScrollX;
			}
			if (InicialX != int.MinValue && s.Event.Action == MotionEventActions.Up)
			{
				int desplaz = DesplazMed;
				// With a threshold of 50, a drag from 320 to 400 gives 80 and goes to DesplazMax.
				// A drag of -30 stays between -50 and 50, so the view returns to DesplazMed
				// without attaching the handler and Posicion is unchanged.
				if (horizontalScrollViewPrincipal.ScrollX - InicialX > DesplazCambioPanorama)
				{
					desplaz = DesplazMax;
					horizontalScrollViewPrincipal.ScrollChanged -= horizontalScrollViewPrincipal_ScrollChanged;
					horizontalScrollViewPrincipal.ScrollChanged += horizontalScrollViewPrincipal_ScrollChanged;
				}
				else if (horizontalScrollViewPrincipal.ScrollX - InicialX < -DesplazCambioPanorama)
				{
					desplaz = DesplazMin;
					horizontalScrollViewPrincipal.ScrollChanged -= horizontalScrollViewPrincipal_ScrollChanged;
					horizontalScrollViewPrincipal.ScrollChanged += horizontalScrollViewPrincipal_ScrollChanged;
				}
				horizontalScrollViewPrincipal.SmoothScrollTo(desplaz, 0);

				// The exact type check means only the scroll view's own Up is consumed, and
				// touches from other registered views pass on.
				if (sender.GetType() == typeof(ObservableScrollView))
				{
					//Si no se bloquea, el evento pasa aquí y al método padre Scroll_Touch que desplaza de nuevo a la posición actual
					s.Handled = true;
				}

				InicialX = int.MinValue;
			}
		}
		
		private void horizontalScrollViewPrincipal_ScrollChanged(object sender, int x, int y, int oldx, int oldy)
		{
			// Reaching the start counts as going back one page, and the later jump to DesplazMax
			// keeps the view scrollable leftward again.
			if (x == DesplazMin)
			{
				horizontalScrollViewPrincipal.ScrollChanged -= horizontalScrollViewPrincipal_ScrollChanged;
				Posicion--;
				PosicionChange?.Invoke(horizontalScrollViewPrincipal, new EventArgs());
				TimerScroll_Desplaz = DesplazMax;
				// This is a one-shot 150 ms delay, and its callback chains a second 150 ms timer
				// that recentres the view.
				TimerScroll.Change(150, Timeout.Infinite);
			}
			if (Comun.IntBetween(x, DesplazMax, 2)) //2 Hack por falta de resolución en DensityDpi que da lugar a un valor de 636,5
			{
				horizontalScrollViewPrincipal.ScrollChanged -= horizontalScrollViewPrincipal_ScrollChanged;
				Posicion++;
				PosicionChange?.Invoke(horizontalScrollViewPrincipal, new EventArgs());
				TimerScroll_Desplaz = DesplazMin;
				TimerScroll.Change(150, Timeout.Infinite);
			}
		}


		//Hack, tras la desaceleración de los teléfonos Huawei, se corrige la posición después de 0,15 segundos
		void TimerScroll_Callback(object state)
		{
			mNovaActivity.RunOnUiThread(() => {horizontalScrollViewPrincipal.ScrollTo(TimerScroll_Desplaz, 0);});
			TimerScroll2.Change(150, Timeout.Infinite);
		}
		//Centra totalmente la posición para evitar desplazamientos tras los reajustes
		void TimerScroll2_Callback(object state)
		{
			mNovaActivity.RunOnUiThread(() => {horizontalScrollViewPrincipal.SmoothScrollTo(DesplazMed, 0);});
		}
	}

	public class ObservableScrollView : global::Android.Widget.HorizontalScrollView
	{
		public delegate void ScrollChangedEventHandler(object sender, int x, int y, int oldx, int oldy);
		public event ScrollChangedEventHandler ScrollChanged;

		public ObservableScrollView(Context context) : base(context)
		{
		}

		public ObservableScrollView(Context context, global::Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public ObservableScrollView(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// The fling velocity is quartered, so a fling of 4000 becomes 1000 and swipes travel less.
		/// </summary>
		public override void Fling(int velocityX)
		{
			base.Fling(velocityX / 4);
		}

		protected override void OnScrollChanged(int x, int y, int oldx, int oldy)
		{
			base.OnScrollChanged(x, y, oldx, oldy);
			// The event is raised after the base call, so handlers that read ScrollX see the new
			// offset.
			ScrollChanged?.Invoke(this, x, y, oldx, oldy);
		}
	}
}
