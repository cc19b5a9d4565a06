/*
 * Bundles a data key, its translated display label and an untyped value into one item held by
 * three settable properties.
 */
namespace ConferenceER_Reception.Model
{
    class ConfirmContent
    {
        /// <summary>取得するデータの名称。</summary>
        public string Key { get; set; }

        /// <summary>名称の翻訳。</summary>
        public string Label { get; set; }

        /// <summary>取得したデータの値。</summary>
        public object Value { get; set; }
    }
}
