/*
 * Stores a list of T as one JSON array in a text file and offers async operations that read,
 * change or test that list. Each changing method reads the whole file through
 * ReadTextFromFileAsync, deserializes it with Newtonsoft.Json into a List<T>, edits the list in
 * memory, then serializes it and rewrites the whole file through WirteTextToFileAsync. An empty
 * file is treated as an empty list, and reading a path that does not exist creates an empty file
 * there. Most methods rethrow failures as a plain Exception carrying only the message.
 * RemoveItemFromListAsync and the action-based UpdateItemAsync instead write the exception to the
 * console and rethrow it unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MiroVan.CommonHelper
{
    public class JsonFileOperateHelper
    {
        /// <summary>
        /// 从指定文件读取文本内容
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>文件文本内容</returns>
        public static async Task<string> ReadTextFromFileAsync(string filePath)
        {
            try
            {
                // A missing file is created empty and reported as empty text, so later calls find
                // an existing file. Close releases the handle returned by File.Create so the file
                // can be opened again straight away.
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Close();
                    return string.Empty;
                }

                // The file is opened read-only, and ReadToEndAsync returns its whole text in one
                // string.
                using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return await reader.ReadToEndAsync();
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // This covers a file removed between the Exists check and Open, and returns empty
                // text. Other IO errors propagate to the caller.
                return string.Empty;
            }
        }

        /// <summary>
        /// 将内容写入到指定文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="content">文本内容</param>
        /// <returns></returns>
        private static async Task WirteTextToFileAsync(string filePath, string content)
        {
            // FileMode.Create creates the file or truncates it, so content replaces the file's
            // text completely and is never appended.
            using (Stream stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    await writer.WriteAsync(content);
                }
            }
        }

        /// <summary>
        /// 获取当前json文件中所有元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static async Task<List<T>> GetAllItemsAsync<T>(string filePath)
        {
            // A null or empty path throws ArgumentNullException outside the try, so callers get
            // that exception type rather than a wrapped one.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            // Unlike ReadTextFromFileAsync, this path returns an empty list for a missing file and
            // does not create it.
            if (!File.Exists(filePath))
            {
                return new List<T>();
            }

            try
            {
                var listStr = await ReadTextFromFileAsync(filePath);

                if (string.IsNullOrEmpty(listStr))
                {
                    return new List<T>();
                }

                // A file holding the JSON literal null deserializes to null rather than to an
                // empty list.
                return JsonConvert.DeserializeObject<List<T>>(listStr);
            }
            catch (Exception ex)
            {
                // The new Exception keeps only the message, so the original type (for example a
                // JSON parse error) and its stack trace do not reach the caller.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 向文件末尾添加新元素值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static async Task AddListItemToFileAsync<T>(string filePath, T item)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            try
            {
                // If the path is missing, the read creates it, so the first Add on a new path
                // writes a one-element array.
                var listStr = await ReadTextFromFileAsync(filePath);

                var items = new List<T>();
                if (!string.IsNullOrEmpty(listStr))
                {
                    items = JsonConvert.DeserializeObject<List<T>>(listStr);
                }

                // Example: a file holding [a,b] becomes [a,b,item] once it is rewritten below.
                items.Add(item);

                var json = JsonConvert.SerializeObject(items);
                await WirteTextToFileAsync(filePath, json);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 向文件索引位置插入新元素值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static async Task InsertListItemToFileAsync<T>(string filePath, T item, int index = 0)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            try
            {
                var listStr = await ReadTextFromFileAsync(filePath);

                var items = new List<T>();
                if (!string.IsNullOrEmpty(listStr))
                {
                    items = JsonConvert.DeserializeObject<List<T>>(listStr);
                }

                // Index must be between 0 and the current count, or Insert throws
                // ArgumentOutOfRangeException, which the catch rewraps. Example: [a,b] with index
                // 1 gives [a,item,b], and the default index 0 puts the item first.
                items.Insert(index, item);

                var json = JsonConvert.SerializeObject(items);
                await WirteTextToFileAsync(filePath, json);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 向文件索引位置插入新列表元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <param name="listToInsert"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static async Task InsertListToFileAsync<T>(string filePath, List<T> listToInsert, int index = 0)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            try
            {
                var listStr = await ReadTextFromFileAsync(filePath);

                var items = new List<T>();
                if (!string.IsNullOrEmpty(listStr))
                {
                    items = JsonConvert.DeserializeObject<List<T>>(listStr);
                }

                // Example: [a,b] with index 2 and [x,y] gives [a,b,x,y]. A null listToInsert makes
                // InsertRange throw, and the catch rewraps that.
                items.InsertRange(index, listToInsert);

                var json = JsonConvert.SerializeObject(items);
                await WirteTextToFileAsync(filePath, json);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 只有在不存在是才会添加到json文件中
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <param name="item"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public static async Task AddListItemToFileIfNotExistAsync<T>(string filePath, T item, Func<T, bool> option)
        {

            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            try
            {
                var listStr = await ReadTextFromFileAsync(filePath);

                // The capacity of 1 fits the case where the file is empty and only the new item is
                // stored.
                var items = new List<T>(1);
                if (!string.IsNullOrEmpty(listStr))
                {
                    items = JsonConvert.DeserializeObject<List<T>>(listStr);

                    //查看是否已经存在
                    var exist = items.FirstOrDefault(option);
                    // When an existing item matches option, the method returns before writing, so
                    // the file is left unchanged.
                    if (null != exist) return;
                }

                // This is reached when the file was empty or no stored item matched.
                items.Add(item);

                var json = JsonConvert.SerializeObject(items);
                await WirteTextToFileAsync(filePath, json);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Removes the first item matching filterFunc, rewrites the file, and returns that item. A
        /// missing file throws FileNotFoundException before the try. An empty file or empty list
        /// returns default(T) without writing.
        /// </summary>
        public static async Task<T> RemoveItemFromListAsync<T>(string filePath, Func<T, bool> filterFunc)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("文件路径对应的文件不存在");
            }

            try
            {
                var json = await ReadTextFromFileAsync(filePath);
                List<T> listObj = null;
                if (!string.IsNullOrEmpty(json))
                {
                    listObj = JsonConvert.DeserializeObject<List<T>>(json);
                }
                if (null != listObj && listObj.Count > 0)
                {
                    //获取当前过滤列表中的第一个元素
                    var item = listObj.FirstOrDefault(filterFunc);
                    if (null != item)
                    {
                        // List.Remove deletes the first element that Equals the found item. For a
                        // reference type without its own Equals, that is the exact instance
                        // FirstOrDefault returned.
                        listObj.Remove(item);

                        var str = JsonConvert.SerializeObject(listObj);
                        await WirteTextToFileAsync(filePath, str);
                    }
                    // When nothing matched, this returns default(T) and the file is not rewritten.
                    return item;
                }
                return default(T);
            }
            catch (Exception ex)
            {
                // Unlike most methods here, this path keeps the original exception type and stack
                // trace by using a bare throw after logging.
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// 更新列表中的某一项，找到该项并替换为更新过后的内容
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="updatedItem"></param>
        /// <param name="getItemFunc"></param>
        /// <returns></returns>
        public static async Task UpdateItemAsync<T>(string filePath, Func<T, bool> getItemFunc, T updatedItem)
        {
            // All argument checks, and the file-existence check, run before the try, so their
            // exceptions reach the caller unwrapped.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            if (null == getItemFunc)
            {
                throw new ArgumentNullException(nameof(getItemFunc));
            }
            if (null == updatedItem)
            {
                throw new ArgumentNullException(nameof(updatedItem));
            }
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("文件路径对应的文件不存在");
            }

            try
            {
                var json = await ReadTextFromFileAsync(filePath);
                List<T> items = null;
                if (!string.IsNullOrEmpty(json))
                {
                    items = JsonConvert.DeserializeObject<List<T>>(json);
                }
                if (null != items && items.Count > 0)
                {
                    var item = items.FirstOrDefault(getItemFunc);
                    if (null != item)
                    {
                        // Remove followed by Add moves the replacement to the end of the list.
                        // Example: [a,b,c] with b matched is written as [a,c,b'].
                        items.Remove(item);

                        items.Add(updatedItem);

                        // The file is rewritten only when an item matched. Otherwise the call ends
                        // silently with the file unchanged.
                        await WirteTextToFileAsync(filePath, JsonConvert.SerializeObject(items));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 直接更改当前json文件中的某个元素，无需替换对应项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <param name="getItemFunc"></param>
        /// <param name="updateAction">需要进行的操作</param>
        /// <returns></returns>
        public static async Task UpdateItemAsync<T>(string filePath, Func<T, bool> getItemFunc, Action<T> updateAction)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            if (null == getItemFunc)
            {
                throw new ArgumentNullException(nameof(getItemFunc));
            }
            if (null == updateAction)
            {
                throw new ArgumentNullException(nameof(updateAction));
            }
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("文件路径对应的文件不存在");
            }

            try
            {
                var json = await ReadTextFromFileAsync(filePath);
                List<T> listObj = null;
                if (!string.IsNullOrEmpty(json))
                {
                    listObj = JsonConvert.DeserializeObject<List<T>>(json);
                }
                if (null != listObj && listObj.Count > 0)
                {
                    //获取当前过滤列表中的第一个元素
                    var item = listObj.FirstOrDefault(getItemFunc);
                    if (null != item)
                    {
                        // The action changes the deserialized object itself, so the item keeps its
                        // position in the list before the whole list is written back.
                        updateAction(item);
                        await WirteTextToFileAsync(filePath, JsonConvert.SerializeObject(listObj));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// 判断文件中是否存在特定元素
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="judgementFunc"></param>
        /// <returns></returns>
        public static async Task<bool> IsItemExistsAsync<T>(string filePath, Func<T, bool> judgementFunc)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            if (null == judgementFunc)
            {
                throw new ArgumentNullException(nameof(judgementFunc));
            }

            try
            {
                var listStr = await ReadTextFromFileAsync(filePath);
                List<T> items = null;
                if (!string.IsNullOrEmpty(listStr))
                {
                    items = JsonConvert.DeserializeObject<List<T>>(listStr);
                }

                // True only when the list is non-empty and FirstOrDefault returns a non-null
                // match. An empty file gives false, and a missing path gives false after being
                // created empty by the read.
                return null != items && items.Count > 0 && null != items.FirstOrDefault(judgementFunc);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 将完整的集合写入到文件中
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath">路径</param>
        /// <param name="fileList">集合</param>
        /// <returns></returns>
        public static async Task CoverFile<T>(string filePath, List<T> fileList)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            // A null list returns without touching the file. An empty list still overwrites the
            // file with an empty JSON array.
            if (null == fileList)
            {
                return;
            }

            await WirteTextToFileAsync(filePath, JsonConvert.SerializeObject(fileList));
        }
    }
}
