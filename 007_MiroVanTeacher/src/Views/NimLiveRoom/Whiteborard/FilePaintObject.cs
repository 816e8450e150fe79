/*
 * Holds one whiteboard action on a file page, either a position given as fractions or a page flip,
 * and converts it to and from a compact text form. GetGenerateString writes tool,op:x,y; for
 * DrawStart, DrawMove, DrawEnd and Wheel, tool,op:fileId,page,total; for Flip, and an empty string
 * for any other operation. The async form adds a leading 9, and CreatePaintObject parses both
 * forms back.
 */
using System;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    /// <summary>
    /// 文件转图片画图需要继承的基类
    /// </summary>
    public class FilePaintObject:PaintObject
    {
        /// <summary>
        /// 当前X百分比
        /// </summary>
        public float XPoint { get; set; }
        /// <summary>
        /// 当前Y百分比
        /// </summary>
        public float YPoint { get; set; }

        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileId { get; set; }
        /// <summary>
        /// 该文件当前展示页
        /// </summary>
        public int CurrentPage { get; set; }
        /// <summary>
        /// 该文件总页数
        /// </summary>
        public int TotalPage { get; set; }

        public FilePaintObject()
        {
            ToolType = ScreenBurshType.File;
        }

        /// <summary>
        /// 生成数据协议
        /// </summary>
        /// <param name="isAsyncData">是否拼接异步数据头</param>
        /// <returns></returns>
        public override string GetGenerateString(bool isAsyncData = false)
        {
            string proto = string.Empty;

            if (OperatorType == OperatorType.DrawStart || OperatorType == OperatorType.DrawMove || OperatorType == OperatorType.DrawEnd || OperatorType == OperatorType.Wheel)
            {
                proto = $"{(int)ToolType},{(int)OperatorType}:{XPoint},{YPoint};";
            }
            if (OperatorType == OperatorType.Flip)
            {
                proto = $"{(int)ToolType},{(int)OperatorType}:{FileId},{CurrentPage},{TotalPage};";
            }
            if (isAsyncData)
            {
                // The 9 prefix gives the header before the colon a third field, which is how
                // CreatePaintObject tells the two forms apart.
                proto = $"{9},{proto}";
            }

            return proto;
        }

        public static FilePaintObject CreatePaintObject(string str)
        {
            var filePaintObj = new FilePaintObject();
            var maxSplit = str.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            var posSplit = maxSplit[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // With three or more header fields the prefix is present, so tool and operation are
            // read one field later; for example, a header 9,T,O reads T and O.
            if (posSplit.Length >= 3)//说明是异步传输的数据
            {
                filePaintObj.ToolType = (ScreenBurshType)Convert.ToInt32(posSplit[1]);
                filePaintObj.OperatorType = (OperatorType)Convert.ToInt32(posSplit[2]);
            }
            else
            {
                filePaintObj.ToolType = (ScreenBurshType)Convert.ToInt32(posSplit[0]);
                filePaintObj.OperatorType = (OperatorType)Convert.ToInt32(posSplit[1]);
            }

            var strSplits = maxSplit[1].Split(new[] { ',' });


            // A Flip payload is the file id, current page and total page; every other operation is
            // read as X and Y fractions.
            if (filePaintObj.OperatorType == OperatorType.Flip)
            {
                filePaintObj.FileId = strSplits[0];
                filePaintObj.CurrentPage = Convert.ToInt32(strSplits[1]);
                filePaintObj.TotalPage = Convert.ToInt32(strSplits[2]);
            }
            else
            {
                filePaintObj.XPoint = float.Parse(strSplits[0]);
                filePaintObj.YPoint = float.Parse(strSplits[1]);
            }
            return filePaintObj;
        }
    }
}
