/*
 * Pans, zooms and pages a document image shown as the canvas background ImageBrush, and replays
 * these actions from records. Live drags translate the brush's MatrixTransform, WheelEvent scales
 * it about the canvas centre, and FlipEvent swaps in a page image; each returns a FilePaintObject.
 * The static ParseSharp dispatches a received batch by the operation of its first record. A flip
 * may first look up file info asynchronously, so while _isFilping is set, drag and wheel batches
 * that find no image are queued and replayed once the page is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.ViewModel.NimLiveRoom;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
	public class DrawImage : IDrawSharps
	{
		private readonly Canvas _canvas;
		private Point _startPoint;
		/// <summary>
		/// Drag and wheel batches held back while a page loads; drained in arrival order after the
		/// image is set, and discarded when a flip goes to page 0.
		/// </summary>
		private static readonly Queue<List<FilePaintObject>> filePaintObjectQueue = new Queue<List<FilePaintObject>>();
		/// <summary>
		/// Canvas and file list from the latest ParseSharp call, reused when queued batches are
		/// replayed.
		/// </summary>
		private static Canvas StaticCanvas;
		private static List<FileSaveInfo> StaticFileSaveInfos;
		private static bool _isFilping = false;
		private static Point _parseStartPoint;
		public DrawImage(Canvas canvas)
		{
			_canvas = canvas;
		}

		public PaintObject StartPoint(Point point)
		{
			_startPoint = point;
			return new FilePaintObject
			{
				OperatorType = OperatorType.DrawStart,
				XPoint = (float)(point.X / _canvas.RenderSize.Width),
				YPoint = (float)(point.Y / _canvas.RenderSize.Height)
			};
		}

		public PaintObject EndPoint(Point point)
		{
			return new FilePaintObject
			{
				OperatorType = OperatorType.DrawEnd,
				XPoint = (float)(point.X / _canvas.RenderSize.Width),
				YPoint = (float)(point.Y / _canvas.RenderSize.Height)
			};
		}

		public PaintObject Drawing(Point point)
		{
			// Returns null when the background is not an image, for example the white page 0, so
			// nothing is panned or sent.
			var imageBrush = _canvas.Background as ImageBrush;
			if (imageBrush == null)
			{
				return null;
			}
			var transFrom = (MatrixTransform)imageBrush.Transform;
			var matrix = transFrom.Matrix;
			// Translates by the movement since the previous point, then moves the anchor, so each
			// call adds only its own step: anchor (100,100) and point (130,90) shift the image by
			// (30,-10).
			matrix.Translate(point.X - _startPoint.X, point.Y - _startPoint.Y);
			transFrom.Matrix = matrix;
			_startPoint = point;
			return new FilePaintObject
			{
				OperatorType = OperatorType.DrawMove,
				XPoint = (float)(point.X / _canvas.RenderSize.Width),
				YPoint = (float)(point.Y / _canvas.RenderSize.Height)
			};
		}

		public static FilePaintObject WheelEvent(Canvas canvas, MouseWheelEventArgs e)
		{
			var imageBrush = canvas.Background as ImageBrush;
			if (imageBrush == null)
			{
				return null;
			}
			var matrix = ((MatrixTransform)imageBrush.Transform).Matrix;
			// Each notch zooms by 1.1 or by its reciprocal, so one step in and one step out return
			// to the same scale.
			var temp = e.Delta >= 0 ? 1.1 : 0.9090909090909091;
			matrix.ScaleAtPrepend(temp, temp, canvas.ActualWidth / 2, canvas.ActualHeight / 2);
			// The candidate matrix is checked before it is applied; a step taking M11 below 0.5 or
			// M22 above 2 is dropped and null returned, as with M11 0.5 times 0.909, about 0.45.
			if (matrix.M11 < 0.5 || matrix.M22 > 2)
			{
				return null;
			}
			imageBrush.Transform = new MatrixTransform(matrix);
			// XPoint and YPoint carry the scale factor, not a position; DealWheel reads them back
			// that way.
			return new FilePaintObject
			{
				OperatorType = OperatorType.Wheel,
				XPoint=(float)temp,
				YPoint = (float)temp
			};
		}

		public static FilePaintObject FlipEvent(Canvas canvas, FileSaveInfo fileSaveInfo, int pageIndex)
		{
			// Page 0 is a blank white board with no image and a total of 0.
			if (pageIndex == 0)
			{
				canvas.Background = Brushes.White;
				return new FilePaintObject
				{
					FileId = fileSaveInfo.Id,
					CurrentPage = 0,
					OperatorType = OperatorType.Flip,
					TotalPage = 0
				};
			}
			var image = new BitmapImage(new Uri(fileSaveInfo.GetImageByIndex(pageIndex).Path));
			// A fresh MatrixTransform resets pan and zoom for the new page; TotalPage below is the
			// picture count minus one.
			var imagebrush = new ImageBrush
			{
				ImageSource = image,
				Stretch = Stretch.Uniform,
				Transform = new MatrixTransform()
			};
			canvas.Background = imagebrush;
			return new FilePaintObject
			{
				FileId = fileSaveInfo.Id,
				CurrentPage = pageIndex,
				OperatorType = OperatorType.Flip,
				TotalPage = fileSaveInfo.PictureInfos.Count - 1
			};
		}
		public static void ParseSharp(Canvas canvas, List<FileSaveInfo> fileSaveInfos, List<FilePaintObject> filePaintRecords)
		{
			StaticCanvas = canvas;
			StaticFileSaveInfos = fileSaveInfos;
			// Only the first record's operation is read, so one batch holds one kind of operation;
			// an empty list fails at this index.
			switch (filePaintRecords[0].OperatorType)
			{
				case OperatorType.DrawStart:
				case OperatorType.DrawMove:
				case OperatorType.DrawEnd:DealDrag(canvas, filePaintRecords);break;
				case OperatorType.Wheel:DealWheel(canvas, filePaintRecords); break;
				case OperatorType.Flip:DealFilp(canvas, fileSaveInfos, filePaintRecords[0]);break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		private static void DealFilp(Canvas canvas, List<FileSaveInfo> fileSaveInfos, FilePaintObject filePaintObject)
		{
			// Raised first so drag and wheel batches arriving during the lookup are queued instead
			// of dropped.
			_isFilping = true;
			if (fileSaveInfos == null || fileSaveInfos.Count <= 0)
			{
				if (string.IsNullOrEmpty(filePaintObject.FileId))
				{
					canvas.Background = Brushes.White;
					_isFilping = false;
					filePaintObjectQueue.Clear();
					return;
				}
				// The file info is fetched locally, with loading and loaded messages around the
				// lookup; the callback re-enters DealFilp with the result.
				Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.WhiteBoardPictureLoading);
				var nimDocumentLibHelper = new NimDocumentLibHelper();
				nimDocumentLibHelper.CustomGetLocalFileInfo(filePaintObject.FileId, info =>
				{
					DealFilp(canvas, info, filePaintObject);
					Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.WhiteBoardPictureLoaded);
				});
				return;
			}
			var fileSaveInfo = fileSaveInfos.FirstOrDefault(s => s.Id.Equals(filePaintObject.FileId));
			if (fileSaveInfo == null)
			{
				// No listed file has this id, so it is looked up the same way, without the loading
				// messages.
				var nimDocumentLibHelper = new NimDocumentLibHelper();
				nimDocumentLibHelper.CustomGetLocalFileInfo(filePaintObject.FileId, info =>
				{
					DealFilp(canvas, info, filePaintObject);
				});
			}
			else
			{
				DealFilp(canvas, fileSaveInfo, filePaintObject);
			}
		}
		private static void DealFilp(Canvas canvas, FileSaveInfo fileSaveInfo, FilePaintObject filePaintObject)
		{
			if (fileSaveInfo != null)
			{
				// Invoke runs the background change on the application's dispatcher thread.
				Application.Current.Invoke(() =>
				{
					if (filePaintObject.CurrentPage == 0)
					{
						canvas.Background = Brushes.White;
						_isFilping = false;
						filePaintObjectQueue.Clear();
						return;
					}
					var image = new BitmapImage(new Uri(fileSaveInfo.GetImageByIndex(filePaintObject.CurrentPage).Path));
					var imagebrush = new ImageBrush
					{
						ImageSource = image,
						Stretch = Stretch.Uniform,
						Transform = new MatrixTransform()
					};
					canvas.Background = imagebrush;
					// The flag is cleared before draining, so replayed batches find the image and
					// apply instead of being queued again.
					_isFilping = false;
					while (filePaintObjectQueue.Count > 0)
					{
						var list = filePaintObjectQueue.Dequeue();
						ParseSharp(StaticCanvas, StaticFileSaveInfos, list);
					}
				});
			}
		}
		private static void DealDrag(Canvas canvas, List<FilePaintObject> filePaintObjects)
		{
			if (filePaintObjects == null||filePaintObjects.Count<=0)
			{
				return;
			}
			var newPoint = new Point(filePaintObjects[0].XPoint * canvas.RenderSize.Width,
				filePaintObjects[0].YPoint * canvas.RenderSize.Height);
		    var imageBrush = canvas.Background as ImageBrush;
            // With no image and no flip in progress the batch is dropped; during a flip it waits
            // in the queue.
            if (imageBrush == null && !_isFilping)
		    {
                return;
            }
            if (imageBrush == null && _isFilping)
            {
                filePaintObjectQueue.Enqueue(filePaintObjects);
                return;
            }
		    var points = (MatrixTransform)imageBrush.Transform;
            // DrawStart only sets the anchor. Any other first record pans from the anchor left by
            // the previous batch, which the static field carries across calls.
            if (filePaintObjects[0].OperatorType == OperatorType.DrawStart)
            {
                _parseStartPoint = newPoint;
            }
            else
            {
                var transFrom = points;
                var matrix = transFrom.Matrix;
                matrix.Translate(newPoint.X - _parseStartPoint.X, newPoint.Y - _parseStartPoint.Y);
                transFrom.Matrix = matrix;
                _parseStartPoint = newPoint;
            }
            // Every remaining record, the last included, pans by its step from the previous point.
            for (var i = 1; i < filePaintObjects.Count; i++)
            {
                var temp = new Point(filePaintObjects[i].XPoint * canvas.RenderSize.Width,
                filePaintObjects[i].YPoint * canvas.RenderSize.Height);
                var transFrom = points;
                var matrix = transFrom.Matrix;
                matrix.Translate(temp.X - _parseStartPoint.X, temp.Y - _parseStartPoint.Y);
                transFrom.Matrix = matrix;
                _parseStartPoint = temp;
            }
		}
		private static void DealWheel(Canvas canvas, List<FilePaintObject> filePaintObjects)
		{
			var imageBrush = canvas.Background as ImageBrush;
		    if (imageBrush == null && !_isFilping)
		    {
		        return;
		    }
		    if (imageBrush == null && _isFilping)
		    {
		        filePaintObjectQueue.Enqueue(filePaintObjects);
		        return;
		    }
            var matrixTransform = (MatrixTransform)imageBrush.Transform;
			// Each record's XPoint and YPoint are scale factors applied about the canvas centre; a
			// step leaving the 0.5 to 2 range is skipped and later steps are still tried.
			foreach (var temp in filePaintObjects)
			{
				var matrix = matrixTransform.Matrix;
				matrix.ScaleAtPrepend(temp.XPoint, temp.YPoint, canvas.ActualWidth/2, canvas.ActualHeight/2);
				if (matrix.M11 < 0.5 || matrix.M22 > 2)
				{
					continue;
				}
				imageBrush.Transform = new MatrixTransform(matrix);
			}
		}
		public void SetBrush(Brush brush) { }

		public void SetThickness(double thickness) { }

		public void Clear() { }
	}
}
