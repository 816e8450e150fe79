/*
 * Keeps the sign-in records of each class in one JSON file per class id and caches them in memory.
 * InitFile loads a class's list once and later calls return the cached list. AddRecord appends a
 * record to that list, writes it to the file, and then sends a SignRecordPanelViewModel through
 * the messenger for the view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class SignRecordCommand
    {
        /// <summary>
        /// Static, so all instances share it; the first InitFile for a class id fills its entry and
        /// later instances for the same id reuse that list without reading the file.
        /// </summary>
        private static readonly Dictionary<string, List<SignRecorder>> Recorders = new Dictionary<string, List<SignRecorder>>();
        private readonly string _classId;
        private readonly string _filePath = ConfigurationHelper.LiveRoomSignFileSavePath;

        public SignRecordCommand(string classId)
        {
            _classId = classId;
            if (!Directory.Exists(_filePath))
            {
                // Created here so that later reads and writes of the class file have a folder to
                // use.
                Directory.CreateDirectory(_filePath);
            }
        }

        public async Task<List<SignRecorder>> InitFile()
        {
            if (Recorders.ContainsKey(_classId))
                return Recorders[_classId];

            if (Directory.Exists(_filePath))
            {
                Directory.CreateDirectory(_filePath);
            }

            // For class id "A1" the file read is "<save path>\A1.json"; the loaded list is stored
            // and returned in one expression.
            return Recorders[_classId] = await JsonFileOperateHelper.GetAllItemsAsync<SignRecorder>(
                string.Format("{0}\\{1}.json", _filePath, _classId));
        }

        /// <summary>
        /// The record is added to the cached list first, then to the file, and the UI message is
        /// sent only after the file write completes.
        /// </summary>
        public async void AddRecord(SignRecorder record)
        {
            (await InitFile()).Add(record);

            //异步写到文件当中去
            await
                JsonFileOperateHelper.InsertListItemToFileAsync(
                    string.Format("{0}\\{1}.json", _filePath, _classId), record, 0);
            MessengerNotifyUiUpdate(record);
        }

        private void MessengerNotifyUiUpdate(SignRecorder record)
        {
            var msg = new SignRecordPanelViewModel(record);

            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = msg
            }, ConfigurationHelper.NotifyToShowSignInfo);
        }
    }

    public class SignRecorder
    {
        public int SignVirtualRoomNumber { get; set; }

        public DateTime SignStartTime { get; set; }

        public DateTime SignEndTime { get; set; }

        public int ActualSignNumber { get; set; }

        public List<SignStudentInfo> StudentInfos { get; set; }
    }

    public class SignStudentInfo
    {
        public string UserId { get; set; }

        public bool IsSign { get; set; }

        public string Avater { get; set; }

        public string UserName { get; set; }

        public DateTime SignTime { get; set; }
    }
}
