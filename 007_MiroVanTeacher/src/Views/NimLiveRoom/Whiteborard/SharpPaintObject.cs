/*
 * Shape, pointer and control records for the whiteboard, with positions stored as fractions of the
 * canvas size. GetGenerateString writes the compact colon-and-comma text format, and
 * CreatePaintObject(string) reads it back, including the async prefix and the optional text-area
 * segment. The JSON form from ToString is separate from that text format.
 */
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class SharpPaintObject : PaintObject
    {
        #region 图形绘制类

        /// <summary>
        /// 颜色
        /// </summary>
        [JsonProperty("brushCorlor")]
        public string BrushCorlor { get; set; }

        /// <summary>
        /// 图形粗细
        /// </summary>
        [JsonProperty("brushThickness")]
        public float BrushThickness { get; set; }

        /// <summary>
        /// X坐标 按比例换算
        /// </summary>
        [JsonProperty("xPoint")]
        public float XPoint { get; set; }

        /// <summary>
        /// Y坐标 按比例换算
        /// </summary>
        [JsonProperty("yPoint")]
        public float YPoint { get; set; }

        /// <summary>
        /// 字幕数据ID 用于标记字幕信息
        /// </summary>
        [JsonProperty("jsonExtension")]
        public string JsonExtension { get; set; }

        #endregion

        #region 控制使用数据

        /// <summary>
        /// 是否是异步数据
        /// </summary>
        public bool IsAsycData { get; set; }

        /// <summary>
        /// 异步数据有可能来自多个用户
        /// </summary>
        public string ToUserId { get; set; }

        #endregion


       

       /// <summary>
       /// JSON uses the JsonProperty names, while IsAsycData and ToUserId are written under their
       /// own property names.
       /// </summary>
       public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }


        public override string GetGenerateString(bool isAsyncData=false)
        {
            // Format: "tool,operator:x,y,color,thickness", then an optional ":id,content", and
            // always a trailing ';'. For example, tool code 3, operator 1, x 0.5, y 0.25, color
            // #FFFF0000 and thickness 5.7 give "3,1:0.5,0.25,#FFFF0000,5;", because the thickness
            // is truncated to an integer.
            string startStr = $@"{(int)ToolType},{(int)OperatorType}:{XPoint},{YPoint},{BrushCorlor},{(int)BrushThickness}";
            if (!string.IsNullOrEmpty(JsonExtension))
            {
                JObject jsonExtension = JObject.Parse(JsonExtension);
                startStr += $@":{jsonExtension["id"]},{jsonExtension["Content"]}";
            }
            startStr += ";";
            if (isAsyncData)
            {
               // Async records get the AsyncData code in front, which shifts the tool and operator
               // codes one field to the right.
               startStr= $@"{(int)ScreenBurshType.AsyncData},{startStr}";
            }
            return startStr;
        }

        public static SharpPaintObject CreatePaintObject(Point point, OperatorType operatorType,
            ScreenBurshType brushType, Brush brush, double thickness, Size size, string jsonExtension = "" )
        {
            // Coordinates are divided by the canvas size. Point (400,150) on an 800×600 canvas is
            // stored as 0.5 and 0.25. The brush must be a SolidColorBrush, and its color text has
            // the #AARRGGBB form.
            return new SharpPaintObject
            {
                BrushCorlor = ((SolidColorBrush)brush).Color.ToString(),
                BrushThickness = (float)thickness,
                OperatorType = operatorType,
                ToolType = brushType,
                XPoint = (float)(point.X/ size.Width),
                YPoint = (float)(point.Y/ size.Height),
                JsonExtension = jsonExtension
            };
        }

        public static SharpPaintObject CreatePaintObject(string str)
        {
            var sharpPaintObject = new SharpPaintObject();
            var array = str.Split(new[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
            var firstArray = array[0].Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            // The second segment is split before the control-type check, so every record, control
            // records included, needs at least two ':' segments.
            var secendArray = array[1].Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            sharpPaintObject.ToolType = (ScreenBurshType)System.Convert.ToInt32(firstArray[0]);
            if (sharpPaintObject.ToolType == ScreenBurshType.Clear ||
                sharpPaintObject.ToolType == ScreenBurshType.Undo ||
                sharpPaintObject.ToolType == ScreenBurshType.SyncMyDataInvoke ||
                sharpPaintObject.ToolType == ScreenBurshType.StartAsyncUserData ||
                sharpPaintObject.ToolType == ScreenBurshType.AsyncMyDataCompleted)
            {
                // For StartAsyncUserData the second segment is kept whole as the comma list of
                // target users.
                if (sharpPaintObject.ToolType == ScreenBurshType.StartAsyncUserData)
                {
                    sharpPaintObject.ToUserId = array[1];
                }
                return sharpPaintObject;
            }
            if (sharpPaintObject.ToolType == ScreenBurshType.AsyncData)
            {
                sharpPaintObject.ToolType = (ScreenBurshType)System.Convert.ToInt32(firstArray[1]);
                sharpPaintObject.OperatorType = (OperatorType)System.Convert.ToInt32(firstArray[2]);
                sharpPaintObject.IsAsycData = true;
            }
            else
            {
                sharpPaintObject.OperatorType = (OperatorType)System.Convert.ToInt32(firstArray[1]);
                sharpPaintObject.IsAsycData = false;
            }
            // PointerEnd records carry no coordinates, color or thickness.
            if (sharpPaintObject.OperatorType == OperatorType.PointerEnd)
            {
                return sharpPaintObject;
            }
            sharpPaintObject.XPoint = float.Parse(secendArray[0]);
            sharpPaintObject.YPoint = float.Parse(secendArray[1]);
            sharpPaintObject.BrushCorlor = secendArray[2];
            sharpPaintObject.BrushThickness = float.Parse(secendArray[3]);
            sharpPaintObject.JsonExtension = string.Empty;
            // A third segment is rebuilt into JSON with "id" and "Content" from its first two
            // comma fields, which is the shape GetGenerateString reads back.
            if (array.Length >= 3)
            {
                var thirdArray = array[2].Split(',');
                JObject jsonExtension = new JObject { ["id"] = thirdArray[0], ["Content"] = thirdArray[1] };
                sharpPaintObject.JsonExtension = jsonExtension.ToString();

            }
            return sharpPaintObject;
        }

        /// <summary>
        /// Copies the drawing fields only; IsAsycData and ToUserId are not copied and keep their
        /// defaults.
        /// </summary>
        public SharpPaintObject Clone()
        {
            return new SharpPaintObject()
            {
                BrushCorlor = BrushCorlor,
                BrushThickness = BrushThickness,
                JsonExtension = JsonExtension,
                OperatorType = OperatorType,
                ToolType = ToolType,
                XPoint = XPoint,
                YPoint = YPoint
            };
        }
    }
}
