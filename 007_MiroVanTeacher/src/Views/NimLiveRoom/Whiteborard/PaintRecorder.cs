/*
 * Records local annotation strokes, turns them into URL-encoded batches of at most 500 items for
 * sending, and parses received batches into a shared queue. GenerateSendStr walks _paintingObjects
 * with its own cursor _index. GenerateAsyncSendStr uses a separate cursor _asyncIndex and wraps a
 * full-screen session between a start marker and an end marker. Between EnterAsyncCycle and
 * ExitAsyncCycle, new strokes wait in _cacheList and join the main list, after everything already
 * in it, only when the cycle ends. Undo and Clear edit the main list directly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using MiroVan.CommonHelper;
using MiroVan.IServices;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class PaintRecorder
    {
        /// <summary>
        /// Main stroke list, read by both send methods, by the indexer and by Undo.
        /// </summary>
        private readonly List<PaintObject> _paintingObjects;
        /// <summary>
        /// Strokes added during an async cycle; while the cycle lasts, _paintingObjects does not
        /// grow, so GenerateAsyncSendStr can catch up to its end.
        /// </summary>
        private readonly List<PaintObject> _cacheList=new List<PaintObject>();
        /// <summary>
        /// Set by EnterAsyncCycle and cleared by ExitAsyncCycle; decides where Add stores strokes
        /// and whether GenerateAsyncSendStr wraps a session.
        /// </summary>
        private volatile bool _isEnterAsyncCycle;
        /// <summary>
        /// Position of the next item GenerateSendStr will send; only Clear sets it back to 0.
        /// </summary>
        private int _index;
        /// <summary>
        /// -1 means no full-screen session is open; it becomes 0 with the start marker and returns
        /// to -1 with the end marker.
        /// </summary>
        private int _asyncIndex = -1;//全屏批注时的发送的游标
        private int _maxRecordEveryTimeSend = 500;//每次发送的最大条数
        public Size BaseSize;

        public List<PaintObject> Values => _paintingObjects;

        public PaintRecorder()
        {
            _paintingObjects = new List<PaintObject>();
            _index = 0;
            BaseSize.Width = 1.0d;
            BaseSize.Height = 1.0d;
        }

        /// <summary>
        /// 进入异步模式
        /// </summary>
        public void EnterAsyncCycle()
        {
            _isEnterAsyncCycle = true;

        }
        /// <summary>
        /// 离开异步模式
        /// </summary>
        public void ExitAsyncCycle()
        {
            _isEnterAsyncCycle = false;
            // Cached strokes are appended in the order they were added, then the cache is emptied
            // so a later cycle does not append them twice.
            _paintingObjects.AddRange(_cacheList);//将异步过程中的笔画保存记录下来。
            _cacheList.Clear();
        }
        /// <summary>
        /// 批量添加批注对象
        /// </summary>
        /// <param name="paintObject"></param>
        public void Add(List<PaintObject> paintObject)
        {
            foreach (var o in paintObject)
            {
                Add(o);
            }
        }
        /// <summary>
        /// 添加批注对象
        /// </summary>
        /// <param name="paintObject"></param>
        public void Add(PaintObject paintObject)
        {
            PaintObject pointEnd = null;
            // Only the last stored item is checked: during an async cycle the last cached item, or
            // the last item of _paintingObjects while the cache is empty. For
            // example, if the last stored item is a PointerBrush and a pen stroke arrives, a
            // PointerEnd marker is stored just before the pen stroke; two pointer items in a row
            // get no marker.
            var lastList = _isEnterAsyncCycle && _cacheList.Count > 0 ? _cacheList : _paintingObjects;
            if (lastList.Count > 0 && lastList[lastList.Count-1].ToolType == ScreenBurshType.PointerBrush && paintObject.ToolType != ScreenBurshType.PointerBrush )
            {
                pointEnd = new SharpPaintObject() { ToolType = ScreenBurshType.PointerBrush ,OperatorType = OperatorType.PointerEnd};//当前为激光笔时，做的一个标示
            }

            if(_isEnterAsyncCycle)
            {
                if (pointEnd != null)
                {
                    _cacheList.Add(pointEnd);//添加一个激光笔结束标识
                }
                _cacheList.Add(paintObject);

            }else
            {
                if (pointEnd != null)
                {
                    _paintingObjects.Add(pointEnd);//添加一个激光笔结束标识
                }
                _paintingObjects.Add(paintObject);

            }

        }

        /// <summary>
        /// 查询批注数量
        /// </summary>
        public int Count => _paintingObjects.Count;
        /// <summary>
        /// 获取索引对应的批注信息
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public PaintObject this[int index]
        {
            get
            {
                if (index < 0 || index >= _paintingObjects.Count)
                {
                    throw new IndexOutOfRangeException();
                }
                return _paintingObjects[index];
            }
        }
        /// <summary>
        /// 生成发送字符，供老师端，学生端发送使用
        /// </summary>
        /// <returns></returns>
        public string GenerateSendStr()
        {
            StringBuilder result=new StringBuilder();
            int end=0;
            // Example with max 500 and Count 1200: _index 0 gives 1199 >= 500, so end is 500; then
            // _index 500 gives end 1000; then _index 1000 gives 199, so end is 1200. With Count
            // 501 from 0, end is 500 and one item waits for the next call.
            if (_paintingObjects.Count - _index-1>=_maxRecordEveryTimeSend)
            {
                end = _index + _maxRecordEveryTimeSend;
            }
            else
            {
                end= _paintingObjects.Count;
            }
            for (int i = _index; i < end; i++)
            {
                result.Append(_paintingObjects[i].GetGenerateString(false));
            }

            _index = end;
            return HttpUtility.UrlEncode(result.ToString());//url编码，发送时可能回有非法字符
        }

        /// <summary>
        /// 生成异步批注模式的发送字符，供学生端展示老师端全屏批注使用
        /// </summary>
        /// <param name="isAsyncEnd"></param>
        /// <returns></returns>
        public string GenerateAsyncSendStr(string userId, out bool isAsyncEnd)
        {
            StringBuilder result = new StringBuilder();
            isAsyncEnd = false;
            // The first call of a cycle returns only the start marker and sends no strokes.
            if (_isEnterAsyncCycle && _asyncIndex == -1)//一次全屏批注开始
            {
                _asyncIndex = 0;
                return $"{SocketAction.StartFullScreeDraw}:{userId};";
            }
            // Once the cursor has reached the end of the list, the end marker is returned,
            // isAsyncEnd is set and the cursor is reset, so the next call in the same cycle starts
            // a new session.
            if (_isEnterAsyncCycle && _asyncIndex >= _paintingObjects.Count)//一次全屏批注结束
            {
                _asyncIndex = -1;
                isAsyncEnd = true;
                return $"{SocketAction.EndFullScreeDraw }:{userId};";

            }
            int end;
            if (_paintingObjects.Count - _asyncIndex - 1 >= _maxRecordEveryTimeSend)
            {
                end = _asyncIndex + _maxRecordEveryTimeSend;
            }
            else
            {
                end = _paintingObjects.Count;
            }
            for (int i = _asyncIndex; i < end; i++)
            {
                // Passes the cycle flag to GetGenerateString, whereas GenerateSendStr always
                // passes false.
                result.Append(_paintingObjects[i].GetGenerateString(_isEnterAsyncCycle));
            }
            _asyncIndex = end;

            return HttpUtility.UrlEncode(result.ToString());//url编码，发送时可能回有非法字符
        }

        /// <summary>
        /// 处理接收到的批注数据，供老师端，学生端显示批注内容
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="recivedData"></param>
        /// <param name="queue"></param>
        /// <param name="fragmentSize"></param>
        public void DealRecivedData(string userId,string recivedData, ConcurrentQueue<Dictionary<string, List<PaintObject>>> queue,int fragmentSize)
        {
            try
            {

                List<PaintObject> paintObjects = ParseReciveData(recivedData);
                //构建成字典目的是为了知道发送人，目前流程无实际用处
                Dictionary<string, List<PaintObject>> item = new Dictionary<string, List<PaintObject>>()
                {
                    {userId, paintObjects}
                };
                queue.Enqueue(item);//放入共享队列

            }
            catch (Exception e)
            {

                // The exception is written to the console and then rethrown, so the caller still
                // receives it and nothing is queued.
                Console.WriteLine(e);
                throw;
            }
           
        }
        /// <summary>
        /// 解析批注内容，构建批注对象
        /// </summary>
        /// <param name="reciveData"></param>
        /// <returns></returns>
        private List<PaintObject> ParseReciveData(string reciveData)
        {
            reciveData = HttpUtility.UrlDecode(reciveData, Encoding.UTF8);
            if (reciveData==null)
            {
                return null;
            }

            // Items are separated by ';'. Empty segments are dropped, so a trailing ';' does not
            // create an object; each remaining segment becomes one PaintObject.
            string[] paintObjects = reciveData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            List<PaintObject> result=new List<PaintObject>(paintObjects.Length);
            foreach (var po in paintObjects)
            {
                result.Add(PaintObject.CreatePaintObject(po));
            }
            return result;
        }

        /// <summary>
        /// 本地批注时发出撤销操作会执行
        /// </summary>
        public void Undo()
        {
            // Clear-screen entries are ignored and stay in the list. The backward scan finds the
            // last DrawStart or Create, and that item plus every later non-clear item is removed.
            // If no such start exists, nothing is removed.
            List<PaintObject> paintObjects = _paintingObjects.Where(s=>s.ToolType!=ScreenBurshType.ClearScreen).ToList();//1.过滤掉清屏，
            int index = paintObjects.Count - 1;
            while (index >= 0 && !(paintObjects[index].OperatorType == OperatorType.DrawStart || paintObjects[index].OperatorType == OperatorType.Create))
            {
                //2.找到笔画的开始位置
                index--;
            }

            if (index >=0)
            {
                foreach (var paintObject in paintObjects.GetRange(index, paintObjects.Count - index))
                {
                    _paintingObjects.Remove(paintObject);
                }
            }
        }
        /// <summary>
        /// 清除批注
        /// </summary>
        public void Clear()
        {
            // The send cursor restarts at 0 and _cacheList is emptied; _asyncIndex is left as it is.
            _index = 0;
            _paintingObjects.Clear();
            _cacheList.Clear();
        }

        public event EventHandler OnDataOverLoad;

        protected virtual void RaiseOnDataOverLoad()
        {
            OnDataOverLoad?.Invoke(this, EventArgs.Empty);
        }
    }
}
