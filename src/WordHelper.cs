/*
 * Fills one copy of a Word template per item by replacing "{PropertyName}" placeholders in
 * paragraph text with that item's public property values. Batchgenerate copies the template to a
 * numbered output file, builds a name-to-string map of the item's properties, then opens the copy
 * and rewrites each paragraph's text runs in place.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DistributedLocking;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// Word文档助手
    /// </summary>
    public interface IWordHelper
    {
        /// <summary>
        /// 批量生成word
        /// </summary>
        Task Batchgenerate<T>(IEnumerable<T> items);
    }

    public class WordHelper : IWordHelper, ISingletonDependency
    {
        private readonly IAbpDistributedLock _distributedLock;
        private readonly IStringLocalizerFactory _stringLocalizerFactory;
        public WordHelper(IAbpDistributedLock distributedLock,
            IStringLocalizerFactory stringLocalizerFactory)
        {
            _distributedLock = distributedLock;
            _stringLocalizerFactory = stringLocalizerFactory;
        }
        /// <summary>
        /// 批量生成word
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        public async Task Batchgenerate<T>(IEnumerable<T> items)
        {
            // 模板路径
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The template is expected at Desktop\Template\Template.docx; File.Copy throws if it
            // is missing.
            string templateFilePath = Path.Combine(desktopPath, "Template", "Template.docx");

            // 输出目录设置
            string outputDir = Path.Combine(desktopPath, "WordBatchOutput");
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            // Starts at 1 and rises once per item, so files are prefixed 1_, 2_, … in enumeration
            // order.
            int counter = 1;
            foreach (var item in items)
            {
                // 获取TableComment属性
                string tableComment = "";
                // Looked up on T, not on the item's runtime type; if T has no TableComment, the
                // name part stays empty, e.g. "3_数据摸底调查表_.docx".
                var tableCommentProp = typeof(T).GetProperty("TableComment", BindingFlags.Public | BindingFlags.Instance);
                if (tableCommentProp != null)
                {
                    tableComment = tableCommentProp.GetValue(item)?.ToString() ?? "";

                    // 清理Windows文件名中的非法字符
                    foreach (char invalidChar in Path.GetInvalidFileNameChars())
                    {
                        // For example, a comment "a/b" becomes "a_b" in the file name.
                        tableComment = tableComment.Replace(invalidChar, '_');
                    }
                }

                // 生成新文件名：编号_数据摸底调查表_平台名.docx
                string newFileName = $"{counter}_数据摸底调查表_{tableComment}.docx";
                // Items with the same counter and comment map to the same path, and the overwrite
                // flag below replaces any file left by an earlier run.
                string newFilePath = Path.Combine(outputDir, newFileName);

                // 复制模板文件
                File.Copy(templateFilePath, newFilePath, true);

                // 准备替换数据
                var placeholderData = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .ToDictionary(p => p.Name, p => p.GetValue(item)?.ToString() ?? string.Empty);

                // 更新Word文档
                using (WordprocessingDocument doc = WordprocessingDocument.Open(newFilePath, true))
                {
                    // Word can split one placeholder across several runs, so each paragraph's runs
                    // are joined before replacing.
                    foreach (var paragraph in doc.MainDocumentPart.Document.Body.Descendants<Paragraph>())
                    {
                        var texts = paragraph.Descendants<Text>().ToList();
                        if (texts.Count == 0) continue;

                        // 合并段落中的所有文本
                        string fullText = string.Concat(texts.Select(t => t.Text));

                        // 应用所有占位符替换
                        foreach (var kvp in placeholderData)
                        {
                            // A null property value gives an empty string. Replacements run in
                            // property order, so a value that contains another "{Key}" may be
                            // replaced again later.
                            fullText = fullText.Replace("{" + kvp.Key + "}", kvp.Value);
                        }

                        // 重新分配文本到原有的Text元素
                        int pos = 0;
                        int usedCount = 0;
                        foreach (var text in texts)
                        {
                            int length = text.Text.Length;
                            // Each run keeps its old length and the last run takes the remainder.
                            // For runs "Hi {", "Name", "}" with Name "Sales", fullText "Hi Sales"
                            // becomes "Hi S" and "ales", and the third run is cleared below.
                            if (pos + length > fullText.Length || usedCount == texts.Count - 1) length = fullText.Length - pos;

                            text.Text = fullText.Substring(pos, length);
                            pos += length;
                            usedCount++;

                            // Once all text is placed, the remaining runs are blanked by the loop
                            // below.
                            if (pos >= fullText.Length) break;
                        }

                        // 清除剩余的Text元素
                        for (int i = usedCount; i < texts.Count; i++)
                        {
                            texts[i].Text = "";
                        }
                    }
                    // Writes the changes before the using block disposes the document.
                    doc.MainDocumentPart.Document.Save();
                }
                counter++;
            }
            // Nothing above is awaited, so all work runs synchronously before this completed task
            // is returned.
            await Task.CompletedTask;
        }
    }
}
