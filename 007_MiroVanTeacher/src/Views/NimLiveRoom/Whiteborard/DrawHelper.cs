/*
 * Builds element names of the form key_<id> and reads the id back by taking the text after the
 * first underscore, so an id can travel in a WPF Name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    class DrawHelper
    {
        public static string GenerateName(string id)
        {
            return $"key_{id}";
        }

        public static string ParseName(string name)
        {
            return name.Split(new[] { '_' })[1];
        }
    }
}
