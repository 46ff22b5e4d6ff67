using System.Collections.Generic;

namespace RenveFen.Data
{
    /// <summary>
    /// 差異合併報告的預覽 HTML 資料模型。
    /// 負責儲存左檔（原始檔）、右檔（新檔）根據對齊結果合併後的行列表，
    /// 以及差異視覺化所需的 highlight 資訊。
    /// </summary>
    public class MergedReportPreviewData
    {
        #region ===== 欄位區 =====

        /// <summary>
        /// 左欄原始檔行資料：每行為 [RC 欄, 行號欄, 內容欄]。
        /// 該清單中，此檔只在右檔才有的行，其值為 null 表空值，
        /// 與行內容為 空 或 空白（""、" "）的行要能有所區分。
        /// </summary>
        private List<string[]> leftFileLines;

        /// <summary>
        /// 右欄新檔行資料：每行為 [RC 欄, 行號欄, 內容欄]。
        /// 該清單中，此檔只在左檔才有的行，其值為 null 表空值，
        /// 與行內容為 空 或 空白（""、" "）的行要能有所區分。
        /// </summary>
        private List<string[]> rightFileLines;

        /// <summary>
        /// 對齊後的合併行資料：每行為 [RC 欄, 左行號欄, 右行號欄, 內容欄]。
        /// 以左欄為基準插入右檔的新行，row 內容包含左檔及右檔行內容，使用 **!** 分隔。
        /// </summary>
        private List<string[]> mergedLines;

        /// <summary>
        /// 被插入的行索引集合。
        /// Key: mergedLines 中的行索引
        /// Value: 該行對應的行資訊 [RC, 左行號, 右行號, 內容]
        /// </summary>
        private SortedDictionary<int, string[]> insertedRows;

        /// <summary>
        /// 被刪除的行索引集合。
        /// Key: mergedLines 中的行索引
        /// Value: 該行對應的行資訊 [RC, 左行號, 右行號, 內容]
        /// </summary>
        private SortedDictionary<int, string[]> deletedRows;

        /// <summary>
        /// 行的視覺化 highlight 設定。
        /// Key: mergedLines 中的行索引
        /// Value: highlight 設定（RGB 色碼）
        /// </summary>
        private SortedDictionary<int, MergedReportRowHighlight> rowHighlights;

        /// <summary>
        /// 左欄變動數，包含整行被刪除、內容被修改的行數。
        /// </summary>
        private int insertedRowCount;

        /// <summary>
        /// 右欄變動數，包含整行被刪除、內容被修改的行數。
        /// </summary>
        private int deletedRowCount;

        #endregion


        #region ===== 建構子 =====

        /// <summary>
        /// 建立空的預覽資料，所有清單與集合皆初始化為空。
        /// </summary>
        public MergedReportPreviewData()
        {
            // Every collection starts empty rather than null, so callers can add to it right after
            // construction without a null check.
            leftFileLines = new List<string[]>();
            rightFileLines = new List<string[]>();
            mergedLines = new List<string[]>();
            insertedRows = new SortedDictionary<int, string[]>();
            deletedRows = new SortedDictionary<int, string[]>();
            rowHighlights = new SortedDictionary<int, MergedReportRowHighlight>();
        }

        #endregion


        #region ===== 屬性區 =====

        /// <summary>
        /// 左欄原始檔行資料。
        /// 每行格式：[RC 欄, 行號欄, 內容欄]
        /// 不存在於左檔的行（右檔新增行）其值為 null。
        /// </summary>
        public List<string[]> LeftFileLines
        {
            // The getter returns the live list, so callers who add rows change this object's state
            // directly.
            get { return leftFileLines; }
            // The setter stores the given list by reference with no copy and no null check.
            // Assigning null makes the getter return null afterward.
            set { leftFileLines = value; }
        }


        /// <summary>
        /// 右欄新檔行資料。
        /// 每行格式：[RC 欄, 行號欄, 內容欄]
        /// 不存在於右檔的行（左檔被刪除行）其值為 null。
        /// </summary>
        public List<string[]> RightFileLines
        {
            get { return rightFileLines; }
            set { rightFileLines = value; }
        }


        /// <summary>
        /// 對齊合併後的行資料。
        /// 每行格式：[RC 欄, 左行號欄, 右行號欄, 內容欄]
        /// 行內容以 **!** 標記分隔：前面為左檔內容，後面為右檔內容。
        /// </summary>
        public List<string[]> MergedLines
        {
            get { return mergedLines; }
            set { mergedLines = value; }
        }


        /// <summary>
        /// 被插入的行索引集合。
        /// Key: mergedLines 中的行索引
        /// Value: [RC, 左行號, 右行號, 內容]
        /// </summary>
        public SortedDictionary<int, string[]> InsertedRows
        {
            // SortedDictionary enumerates in ascending key order, so inserted rows come back in
            // merged-row order whatever order they were added in.
            get { return insertedRows; }
            // Keys are indexes into MergedLines. Adding a duplicate key with Add throws, while
            // using the indexer overwrites the existing row.
            set { insertedRows = value; }
        }


        /// <summary>
        /// 被刪除的行索引集合。
        /// Key: mergedLines 中的行索引
        /// Value: [RC, 左行號, 右行號, 內容]
        /// </summary>
        public SortedDictionary<int, string[]> DeletedRows
        {
            get { return deletedRows; }
            set { deletedRows = value; }
        }


        /// <summary>
        /// 行的視覺化 highlight 設定。
        /// Key: mergedLines 中的行索引（0-based）
        /// Value: MergedReportRowHighlight（Bg, Fg, Segments）
        /// </summary>
        public SortedDictionary<int, MergedReportRowHighlight> RowHighlights
        {
            // Keys follow the same MergedLines indexes as InsertedRows and DeletedRows, so
            // reordering MergedLines leaves these highlights pointing at the wrong rows.
            get { return rowHighlights; }
            set { rowHighlights = value; }
        }


        /// <summary>
        /// 左欄變動數，包含整行被刪除、內容被修改的行數。
        /// </summary>
        public int InsertedRowCount
        {
            // This count is stored independently and is never derived from InsertedRows.Count, so
            // whoever fills the rows must also set this value.
            get { return insertedRowCount; }
            set { insertedRowCount = value; }
        }


        /// <summary>
        /// 右欄變動數，包含整行被刪除、內容被修改的行數。
        /// </summary>
        public int DeletedRowCount
        {
            // Like InsertedRowCount, this is a plain stored value that does not track
            // DeletedRows.Count. It stays 0 until it is assigned.
            get { return deletedRowCount; }
            set { deletedRowCount = value; }
        }
        #endregion
    }
}
