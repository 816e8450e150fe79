/*
 * Hands out a drawing object for the selected brush type and keeps the most recent one of each
 * kind. This lets the whole set be cleared before a redraw. Every request builds a new drawer and
 * overwrites the stored one for its type. Text-area handling goes through DrawTextArea's static
 * members, both when the type changes and when clearing and registering after a redraw.
 */
using System;


using System.Windows;

using System.Windows.Controls;

using MiroVan.CommonHelper;
using System.Windows.Media;
using System.Reflection;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class DrawSharpFactory
    {
        /// <summary>
        /// Most recent instance per shape type, replaced by each matching GetDrawShaprObject call
        /// and read only by ClearBeforReDraw.
        /// </summary>
        static DrawLine _drawLine;

        static DrawRectangle _drawRectangle;

        static DrawEllipse _drawEllipse;

        static DrawTextArea _drawTextArea;

        static DrawiArrowLine _drawiArrowLine;

        static DrawPointer _drawPointer;

        static DrawImage _drawImage;

        /// <summary>
        /// 根据笔刷类型返回需要的图形对象。
        /// </summary>
        /// <param name="brushType"> 笔刷类型 </param>
        /// <param name="canvas"> 要绘制的对象 </param>
        /// <param name="brush"> 要绘制的颜色 </param>
        /// <param name="thickness"> 要绘制的厚度 </param>
        public static IDrawSharps GetDrawShaprObject(ScreenBurshType brushType, Canvas canvas, Brush brush, double thickness, PaintRecorder paintRecorder =null)
        {
            // Runs before the switch, so the text-area state hears of every type change, including
            // ones that then return null or throw.
            DrawTextArea.OnTypeChanged(brushType == ScreenBurshType.DrawTextArea);
            switch (brushType)
            {
                case ScreenBurshType.DrawLine:
                    _drawLine = new DrawLine(canvas, brush, thickness);
                    return _drawLine;
                case ScreenBurshType.DrawRectangle:
                    _drawRectangle = new DrawRectangle(canvas, brush, thickness);
                    return _drawRectangle;
                case ScreenBurshType.DrawEllipse:
                    _drawEllipse = new DrawEllipse(canvas, brush, thickness);
                    return _drawEllipse;
                case ScreenBurshType.DrawTextArea:
                    // Only the text-area drawer needs a PaintRecorder, so this check happens here
                    // and not at entry.
                    if (paintRecorder == null)
                    {
                        throw new ArgumentException("创建TextArea绘画类时，必须给定 PaintRecorder 参数");
                    }
                    _drawTextArea = new DrawTextArea(canvas, brush, thickness, paintRecorder);
                    return _drawTextArea;
                case ScreenBurshType.DrawiArrowLine:
                    _drawiArrowLine = new DrawiArrowLine(canvas, brush, thickness);
                    return _drawiArrowLine;
                case ScreenBurshType.Pointer:
                    // Pointer and image drawers take only the canvas; the brush and thickness
                    // arguments are ignored for them.
                    _drawPointer = new DrawPointer(canvas);
                    return _drawPointer;
                // The two test types return null instead of a drawer, so callers must check the
                // result before use.
                case ScreenBurshType.TestMemory:
                    // 内存测试时候用的。
                    return null;
                case ScreenBurshType.TestReDraw:
                    return null;
                case ScreenBurshType.DrawImage:
                    _drawImage = new DrawImage(canvas);
                    return _drawImage;
            }
            // Reached by any enum value without a case above.
            throw new ArgumentOutOfRangeException(nameof(brushType), brushType, null);
        }

        public static void ClearBeforReDraw()
        {
            // Null-conditional calls skip types never requested; only the latest instance of each
            // type is cleared.
            _drawLine?.Clear();
            _drawRectangle?.Clear();
            _drawEllipse?.Clear();
            _drawiArrowLine?.Clear();
            _drawPointer?.Clear();
            _drawImage?.Clear();
            // The text area is cleared through static state rather than the stored _drawTextArea
            // instance.
            DrawTextArea.ClearStatic();
		}

        /// <summary>
        /// 用于在全部重画完毕后，解析 TextArea
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="paintRecorder"></param>
        public static void AfterEventRegister(Canvas canvas, PaintRecorder paintRecorder)
        {
			DrawTextArea.AfterParseEventRegister(canvas, paintRecorder);
        }
    }
}
