/*
 * Keeps a breadcrumb trail as one shared stack of SiteInfo entries, and the top of the stack is
 * the current screen. Adding a screen cuts the trail back past any entry of the same level.
 * Clicking a breadcrumb pops back to that entry and sends it on its own messenger token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;

namespace MiroVan.ViewModel.ViewModelHelper
{
    public class SiteInfo
    {
        /// <summary>
        /// 站点名称
        /// </summary>
        public string SiteName { get; set; }
        /// <summary>
        /// 站点URL
        /// </summary>
        public string SiteUrl { get; set; }
        public Dictionary<string, string> Param { get; set; }
        public SiteMapLevelType Level { get; set; }
        public string MessengerToken { get; set; }
    }

    public class SiteMapStack
    {
        private readonly Stack<SiteInfo> _stack;

        public static readonly SiteMapStack Current;

        private SiteMapStack()
        {
            _stack=new Stack<SiteInfo>();
        }

        static SiteMapStack()
        {
            Current=new SiteMapStack();
        } 

        public void AddToStack(SiteInfo siteInfo)
        {
            if (_stack.Count > 0)
            {
                // The stack is searched from the top. On a match, entries are popped down to and
                // including the topmost one of that level. For example, adding D at level L2 to
                // A(L1), B(L2), C(L3) pops C and B and leaves A, D.
                var result = _stack.FirstOrDefault(s => s.Level == siteInfo.Level);
                if (result != null)
                {
                    bool isFind = true;
                    while (isFind)
                    {
                        if (_stack.Pop().Level == siteInfo.Level)
                        {
                            isFind = false;
                        }
                    }
                }
            }
            _stack.Push(siteInfo);
        }

        public void OnClickedNotify(string siteName)
        {
            var checkResult = this._stack.FirstOrDefault(s => s.SiteName.Equals(siteName));
            if (this._stack.Count <= 0 || checkResult == null)
            {
                throw new ArgumentException("站点名称不正确，无法导航。");
            }

            bool isFind = true;
            SiteInfo info=null;
            while (isFind)
            {
                info = _stack.Pop();
                if (info.SiteName.Equals(siteName))
                {
                    isFind = false;
                }
            }
            // The clicked entry stays on top: it is the page shown next, the breadcrumb's last name.
            _stack.Push(info);
            //虽然Send方法中没有参数限制，但是可能导致某些站点被隔离无法收到消息
            Messenger.Default.Send(info,info.MessengerToken);
        }
        
        public List<string> GetMapNameList()
        {
            var list=new List<string>(_stack.Count);
            foreach (SiteInfo info in _stack)
            {
                list.Add(info.SiteName);
            }
            // Enumerating a Stack gives the top first, so reversing the list puts the oldest entry
            // first.
            list.Reverse();
            return list;
        } 
    }

}
