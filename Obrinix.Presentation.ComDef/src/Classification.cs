/*
 * Builds, once per process, a two-level lookup from numeric genre codes to Japanese display
 * labels. GetInstance creates the single instance under a lock. The private constructor first
 * fills LargeClassification with sixteen top-level labels keyed 0x0–0xF, then fills
 * MiddleClassification through sixteen helpers. Each helper builds one inner table of sub-genre
 * labels and stores it under the same top-level key. A label is therefore found in two steps:
 * LargeClassification[large] gives the category, and MiddleClassification[large][middle] gives the
 * sub-category. For example, [0x6] gives 映画 (movies) and [0x6][0x1] gives 邦画 (Japanese films).
 */
using System;
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    public class Classification
    {
        /// <summary>
        /// Stays null until the first GetInstance call. If the constructor throws, the assignment
        /// never happens, so the field stays null and the next GetInstance call tries to build the
        /// tables again.
        /// </summary>
        private static Classification instance = null;

        /// <summary>
        /// Used only by GetInstance, so that the null check and the creation happen as one step and
        /// two threads cannot each build their own copy.
        /// </summary>
        private static object lockobj = new object();
        /// <summary>
        /// The whole constructor, including every Add, runs inside the lock. A thread therefore
        /// gets the instance only after both tables are completely filled. Every call takes the
        /// lock, even after the instance exists.
        /// </summary>
        public static Classification GetInstance()
        {
            lock (lockobj)
            {
                if (instance == null)
                {
                    instance = new Classification();
                }
            }
            // Nothing ever sets instance back to null, so reading it after the lock is released
            // returns the object created or found inside the lock.
            return instance;
        }

        /// <summary>
        /// Sixteen entries keyed 0x0–0xF. The dictionary indexer throws KeyNotFoundException for
        /// any other key, so use TryGetValue where the code may be out of range.
        /// </summary>
        public Dictionary<long, String> LargeClassification = new Dictionary<long, string>();

        /// <summary>
        /// The outer keys match LargeClassification's keys, and each value is that category's own
        /// sub-table. Every sub-table holds 0x0–0xF, and a few hold extra keys above 0xF. For
        /// example, [0x4][0x2] gives クラシック・オペラ (classical/opera). Both levels must exist:
        /// [0x4][0x10] throws KeyNotFoundException.
        /// </summary>
        public Dictionary<long, Dictionary<long, String>> MiddleClassification = new Dictionary<long, Dictionary<long, String>>();

        /// <summary>
        /// Private, so GetInstance is the only way to get the tables. Neither setter reads the
        /// other's dictionary, so the two calls do not depend on each other's order.
        /// </summary>
        private Classification()
        {
            SetLargeClassification();
            SetMiddleClassification();

        }

        /// <summary>
        /// Labels repeat: 0xC, 0xD and 0xE all read 予備 (reserved), and 0xF reads その他 (other). Going
        /// from a label back to a key is therefore ambiguous. Add throws ArgumentException on a
        /// repeated key, which would abort construction.
        /// </summary>
        private void SetLargeClassification()
        {
            LargeClassification.Add(0x0, "ニュース／報道");
            LargeClassification.Add(0x1, "スポーツ");
            LargeClassification.Add(0x2, "情報／ワイドショー");
            LargeClassification.Add(0x3, "ドラマ");
            LargeClassification.Add(0x4, "音楽");
            LargeClassification.Add(0x5, "バラエティ");
            LargeClassification.Add(0x6, "映画");
            LargeClassification.Add(0x7, "アニメ／特撮");
            LargeClassification.Add(0x8, "ドキュメンタリー／教養");
            LargeClassification.Add(0x9, "劇場／公演");
            LargeClassification.Add(0xA, "趣味／教育");
            LargeClassification.Add(0xB, "福祉");
            LargeClassification.Add(0xC, "予備");
            LargeClassification.Add(0xD, "予備");
            LargeClassification.Add(0xE, "予備");
            LargeClassification.Add(0xF, "その他");
        }

        /// <summary>
        /// Each helper adds exactly one outer key, the one in its own name, so calling any helper
        /// twice throws ArgumentException. Calling all sixteen gives MiddleClassification the same
        /// 0x0–0xF outer keys as LargeClassification.
        /// </summary>
        private void SetMiddleClassification()
        {
            SetMiddleClassification_0x0();
            SetMiddleClassification_0x1();
            SetMiddleClassification_0x2();
            SetMiddleClassification_0x3();
            SetMiddleClassification_0x4();
            SetMiddleClassification_0x5();
            SetMiddleClassification_0x6();
            SetMiddleClassification_0x7();
            SetMiddleClassification_0x8();
            SetMiddleClassification_0x9();
            SetMiddleClassification_0xA();
            SetMiddleClassification_0xB();
            SetMiddleClassification_0xC();
            SetMiddleClassification_0xD();
            SetMiddleClassification_0xE();
            SetMiddleClassification_0xF();
        }

        /// <summary>
        /// Sixteen entries, 0x0–0xF. Named sub-genres fill 0x0–0xA, 0xB–0xE are reserved, and 0xF
        /// is "other".
        /// </summary>
        private void SetMiddleClassification_0x0()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "定時・総合");
            classificationItems.Add(0x1L, "天気");
            classificationItems.Add(0x2L, "特集・ドキュメント");
            classificationItems.Add(0x3L, "政治・国会");
            classificationItems.Add(0x4L, "経済・市況");
            classificationItems.Add(0x5L, "海外・国際");
            classificationItems.Add(0x6L, "解説");
            classificationItems.Add(0x7L, "討論・会談");
            classificationItems.Add(0x8L, "報道特番");
            classificationItems.Add(0x9L, "ローカル・地域");
            // 0xA has no L suffix, unlike 0x9L above it. The int literal widens implicitly to
            // long, so the key is still 10L and the mixed suffixes throughout these tables make no
            // difference.
            classificationItems.Add(0xA, "交通");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0x0, classificationItems);
        }

        /// <summary>
        /// Besides 0x0–0xF, this table adds seven keys, 0x14–0x1A (20–26 decimal), for 23 entries
        /// in all. 0x10–0x13 are left empty, so looking any of them up throws KeyNotFoundException.
        /// </summary>
        private void SetMiddleClassification_0x1()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "スポーツニュース");
            classificationItems.Add(0x1L, "野球");
            classificationItems.Add(0x2L, "サッカー");
            classificationItems.Add(0x3L, "ゴルフ");
            classificationItems.Add(0x4L, "その他の球技");
            classificationItems.Add(0x5L, "相撲・格闘技");
            classificationItems.Add(0x6L, "オリンピック・国際大会");
            classificationItems.Add(0x7L, "マラソン・陸上・水泳");
            classificationItems.Add(0x8L, "モータースポーツ");
            classificationItems.Add(0x9L, "マリン・ウィンタースポーツ");
            classificationItems.Add(0xA, "競馬・公営競技");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            // 0x1A, like 0xF, reads その他 (other), so two keys in this table share that label.
            classificationItems.Add(0x14L, "テニス");
            classificationItems.Add(0x15L, "バスケットボール");
            classificationItems.Add(0x16L, "ラグビー");
            classificationItems.Add(0x17L, "アメリカンフットボール");
            classificationItems.Add(0x18L, "ボクシング");
            classificationItems.Add(0x19L, "プロレス");
            classificationItems.Add(0x1AL, "その他");
            MiddleClassification.Add(0x1, classificationItems);
        }

        /// <summary>
        /// Only 0x0–0x7 are named; 0x8–0xE are reserved and 0xF is "other".
        /// </summary>
        private void SetMiddleClassification_0x2()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "芸能・ワイドショー");
            classificationItems.Add(0x1L, "ファッション");
            classificationItems.Add(0x2L, "暮らし・住まい");
            classificationItems.Add(0x3L, "健康・医療");
            classificationItems.Add(0x4L, "ショッピング・通販");
            classificationItems.Add(0x5L, "グルメ・料理");
            classificationItems.Add(0x6L, "イベント");
            classificationItems.Add(0x7L, "番組紹介・お知らせ");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0x2, classificationItems);
        }

        /// <summary>
        /// Only three sub-genres are named: domestic drama, foreign drama and period drama at
        /// 0x0–0x2. 0x3–0xE are reserved.
        /// </summary>
        private void SetMiddleClassification_0x3()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "国内ドラマ");
            classificationItems.Add(0x1L, "海外ドラマ");
            classificationItems.Add(0x2L, "時代劇");
            classificationItems.Add(0x3L, "予備");
            classificationItems.Add(0x4L, "予備");
            classificationItems.Add(0x5L, "予備");
            classificationItems.Add(0x6L, "予備");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0x3, classificationItems);
        }

        /// <summary>
        /// 0x0–0xA are named music sub-genres; 0xB–0xE are reserved.
        /// </summary>
        private void SetMiddleClassification_0x4()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "国内ロック・ポップス");
            classificationItems.Add(0x1L, "海外ロック・ポップス");
            classificationItems.Add(0x2L, "クラシック・オペラ");
            classificationItems.Add(0x3L, "ジャズ・フュージョン");
            classificationItems.Add(0x4L, "歌謡曲・演歌");
            classificationItems.Add(0x5L, "ライブ・コンサート");
            classificationItems.Add(0x6L, "ランキング・リクエスト");
            classificationItems.Add(0x7L, "カラオケ・のど自慢");
            classificationItems.Add(0x8L, "民謡・邦楽");
            classificationItems.Add(0x9L, "童謡・キッズ");
            classificationItems.Add(0xA, "民族音楽・ワールドミュージック");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0x4, classificationItems);
        }

        /// <summary>
        /// 0x0–0x6 are named variety sub-genres; 0x7–0xE are reserved.
        /// </summary>
        private void SetMiddleClassification_0x5()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "クイズ");
            classificationItems.Add(0x1L, "ゲーム");
            classificationItems.Add(0x2L, "トークバラエティ");
            classificationItems.Add(0x3L, "お笑い・コメディ");
            classificationItems.Add(0x4L, "音楽バラエティ");
            classificationItems.Add(0x5L, "旅バラエティ");
            classificationItems.Add(0x6L, "料理バラエティ");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0x5, classificationItems);
        }

        /// <summary>
        /// Holds 44 entries: the usual 0x0–0xF plus two extra blocks of fourteen keys each,
        /// 0x14–0x21 and 0x28–0x35. 0x22–0x27 are left empty. The two blocks mostly repeat each
        /// other's labels: 0x14 and 0x28 both read アクション (action), and 0x15 and 0x29 both read
        /// SF／ファンタジー. They differ in places, for example 0x1A ウエスタン (western) against 0x2E
        /// 青春／学園／アイドル.
        /// </summary>
        private void SetMiddleClassification_0x6()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "洋画");
            classificationItems.Add(0x1L, "邦画");
            classificationItems.Add(0x2L, "アニメ");
            classificationItems.Add(0x3L, "予備");
            classificationItems.Add(0x4L, "予備");
            classificationItems.Add(0x5L, "予備");
            classificationItems.Add(0x6L, "予備");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            classificationItems.Add(0x14L, "アクション");
            classificationItems.Add(0x15L, "SF／ファンタジー");
            classificationItems.Add(0x16L, "コメディー");
            classificationItems.Add(0x17L, "サスペンス／ミステリー");
            classificationItems.Add(0x18L, "恋愛／ロマンス");
            classificationItems.Add(0x19L, "ホラー／スリラー");
            classificationItems.Add(0x1AL, "ウエスタン");
            classificationItems.Add(0x1BL, "ドラマ／社会派ドラマ");
            classificationItems.Add(0x1CL, "アニメーション");
            classificationItems.Add(0x1DL, "ドキュメンタリー");
            classificationItems.Add(0x1EL, "アドベンチャー／冒険");
            classificationItems.Add(0x1FL, "ミュージカル／音楽映画");
            classificationItems.Add(0x20L, "ホームドラマ");
            // Each extra block ends with its own その他 (other), here 0x21 and below 0x35.
            classificationItems.Add(0x21L, "その他");
            classificationItems.Add(0x28L, "アクション");
            classificationItems.Add(0x29L, "SF／ファンタジー");
            classificationItems.Add(0x2AL, "お笑い／コメディー");
            classificationItems.Add(0x2BL, "サスペンス／ミステリー");
            classificationItems.Add(0x2CL, "恋愛／ロマンス");
            classificationItems.Add(0x2DL, "ホラー／スリラー");
            classificationItems.Add(0x2EL, "青春／学園／アイドル");
            classificationItems.Add(0x2FL, "任侠／時代劇");
            classificationItems.Add(0x30L, "アニメーション");
            classificationItems.Add(0x31L, "ドキュメンタリー");
            classificationItems.Add(0x32L, "アドベンチャー／冒険");
            classificationItems.Add(0x33L, "ミュージカル／音楽映画");
            classificationItems.Add(0x34L, "ホームドラマ");
            classificationItems.Add(0x35L, "その他");
            MiddleClassification.Add(0x6, classificationItems);
        }

        /// <summary>
        /// Domestic animation, foreign animation and special effects at 0x0–0x2; 0x3–0xE are
        /// reserved.
        /// </summary>
        private void SetMiddleClassification_0x7()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "国内アニメ");
            classificationItems.Add(0x1L, "海外アニメ");
            classificationItems.Add(0x2L, "特撮");
            classificationItems.Add(0x3L, "予備");
            classificationItems.Add(0x4L, "予備");
            classificationItems.Add(0x5L, "予備");
            classificationItems.Add(0x6L, "予備");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0x7, classificationItems);
        }

        /// <summary>
        /// 0x6 here reads スポーツ, the same text as LargeClassification[0x1]. A label alone does not
        /// tell which level it came from.
        /// </summary>
        private void SetMiddleClassification_0x8()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "社会・時事");
            classificationItems.Add(0x1L, "歴史・紀行");
            classificationItems.Add(0x2L, "自然・動物・環境");
            classificationItems.Add(0x3L, "宇宙・科学・医学");
            classificationItems.Add(0x4L, "カルチャー・伝統文化");
            classificationItems.Add(0x5L, "文学・文芸");
            classificationItems.Add(0x6L, "スポーツ");
            classificationItems.Add(0x7L, "ドキュメンタリー全般");
            classificationItems.Add(0x8L, "インタビュー・討論");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0x8, classificationItems);
        }

        /// <summary>
        /// Five named stage sub-genres at 0x0–0x4; the rest up to 0xE are reserved.
        /// </summary>
        private void SetMiddleClassification_0x9()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "現代劇・新劇");
            classificationItems.Add(0x1L, "ミュージカル");
            classificationItems.Add(0x2L, "ダンス・バレエ");
            classificationItems.Add(0x3L, "落語・演芸");
            classificationItems.Add(0x4L, "歌舞伎・古典");
            classificationItems.Add(0x5L, "予備");
            classificationItems.Add(0x6L, "予備");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0x9, classificationItems);
        }

        /// <summary>
        /// The fullest table without extra keys: 0x0–0xC are named and only 0xD and 0xE are
        /// reserved.
        /// </summary>
        private void SetMiddleClassification_0xA()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "旅・釣り・アウトドア");
            classificationItems.Add(0x1L, "園芸・ペット・手芸");
            classificationItems.Add(0x2L, "音楽・美術・工芸");
            classificationItems.Add(0x3L, "囲碁・将棋");
            classificationItems.Add(0x4L, "麻雀・パチンコ");
            classificationItems.Add(0x5L, "車・オートバイ");
            classificationItems.Add(0x6L, "コンピュータ・TV ゲーム");
            classificationItems.Add(0x7L, "会話・語学");
            classificationItems.Add(0x8L, "幼児・小学生");
            classificationItems.Add(0x9L, "中学生・高校生");
            classificationItems.Add(0xA, "大学生・受験");
            classificationItems.Add(0xB, "生涯教育・資格");
            classificationItems.Add(0xC, "教育問題");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0xA, classificationItems);
        }

        /// <summary>
        /// Seven named welfare sub-genres at 0x0–0x6; 0x7–0xE are reserved.
        /// </summary>
        private void SetMiddleClassification_0xB()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "高齢者");
            classificationItems.Add(0x1L, "障害者");
            classificationItems.Add(0x2L, "社会福祉");
            classificationItems.Add(0x3L, "ボランティア");
            classificationItems.Add(0x4L, "手話");
            classificationItems.Add(0x5L, "文字（字幕）");
            classificationItems.Add(0x6L, "音声解説");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0xB, classificationItems);
        }

        /// <summary>
        /// Every entry is reserved except 0xF, which is "other". The tables for 0xD and 0xE below
        /// have identical content.
        /// </summary>
        private void SetMiddleClassification_0xC()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "予備");
            classificationItems.Add(0x1L, "予備");
            classificationItems.Add(0x2L, "予備");
            classificationItems.Add(0x3L, "予備");
            classificationItems.Add(0x4L, "予備");
            classificationItems.Add(0x5L, "予備");
            classificationItems.Add(0x6L, "予備");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0xC, classificationItems);
        }

        /// <summary>
        /// Same content as the 0xC table: 0x0–0xE reserved and 0xF "other".
        /// </summary>
        private void SetMiddleClassification_0xD()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "予備");
            classificationItems.Add(0x1L, "予備");
            classificationItems.Add(0x2L, "予備");
            classificationItems.Add(0x3L, "予備");
            classificationItems.Add(0x4L, "予備");
            classificationItems.Add(0x5L, "予備");
            classificationItems.Add(0x6L, "予備");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0xD, classificationItems);
        }

        /// <summary>
        /// Same content as the 0xC and 0xD tables.
        /// </summary>
        private void SetMiddleClassification_0xE()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "予備");
            classificationItems.Add(0x1L, "予備");
            classificationItems.Add(0x2L, "予備");
            classificationItems.Add(0x3L, "予備");
            classificationItems.Add(0x4L, "予備");
            classificationItems.Add(0x5L, "予備");
            classificationItems.Add(0x6L, "予備");
            classificationItems.Add(0x7L, "予備");
            classificationItems.Add(0x8L, "予備");
            classificationItems.Add(0x9L, "予備");
            classificationItems.Add(0xA, "予備");
            classificationItems.Add(0xB, "予備");
            classificationItems.Add(0xC, "予備");
            classificationItems.Add(0xD, "予備");
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            MiddleClassification.Add(0xE, classificationItems);
        }

        /// <summary>
        /// Holds 44 entries. 0x0–0xF are almost all その他 (other). Three extra blocks follow:
        /// 0x14–0x1B (eight keys), 0x1E–0x2A (thirteen) and 0x32–0x38 (seven). 0x1C–0x1D and
        /// 0x2B–0x31 are left empty, so those keys throw KeyNotFoundException.
        /// </summary>
        private void SetMiddleClassification_0xF()
        {
            Dictionary<long, string> classificationItems = new Dictionary<long, string>();
            classificationItems.Add(0x0L, "その他");
            classificationItems.Add(0x1L, "その他");
            classificationItems.Add(0x2L, "その他");
            classificationItems.Add(0x3L, "その他");
            classificationItems.Add(0x4L, "その他");
            classificationItems.Add(0x5L, "その他");
            classificationItems.Add(0x6L, "その他");
            classificationItems.Add(0x7L, "その他");
            classificationItems.Add(0x8L, "その他");
            classificationItems.Add(0x9L, "その他");
            classificationItems.Add(0xA, "その他");
            classificationItems.Add(0xB, "その他");
            classificationItems.Add(0xC, "その他");
            classificationItems.Add(0xD, "その他");
            // Unlike its neighbours, 0xE here reads 予備 (reserved) rather than その他.
            classificationItems.Add(0xE, "予備");
            classificationItems.Add(0xF, "その他");
            classificationItems.Add(0x14L, "洋画");
            classificationItems.Add(0x15L, "邦画");
            classificationItems.Add(0x16L, "ビデオ（国内）");
            classificationItems.Add(0x17L, "ビデオ（海外）");
            classificationItems.Add(0x18L, "アニメ");
            classificationItems.Add(0x19L, "ショー／ステージ");
            classificationItems.Add(0x1AL, "成人向けバラエティ");
            classificationItems.Add(0x1BL, "その他（成人向け）");
            classificationItems.Add(0x1EL, "日本のポップス");
            classificationItems.Add(0x1FL, "演歌");
            // 0x20, 0x2A and 0x38 all read その他, so "other" appears in several places in this
            // table, not only at its end.
            classificationItems.Add(0x20L, "その他");
            classificationItems.Add(0x21L, "洋楽");
            classificationItems.Add(0x22L, "クラシック");
            classificationItems.Add(0x23L, "ジャズ");
            classificationItems.Add(0x24L, "ニューリリース");
            classificationItems.Add(0x25L, "ＢＧＭ");
            classificationItems.Add(0x26L, "インフォメーション");
            classificationItems.Add(0x27L, "スペシャル");
            classificationItems.Add(0x28L, "イベント");
            classificationItems.Add(0x29L, "ショッピング");
            classificationItems.Add(0x2AL, "その他");
            classificationItems.Add(0x32L, "アジア");
            classificationItems.Add(0x33L, "オセアニア");
            classificationItems.Add(0x34L, "ヨーロッパ");
            classificationItems.Add(0x35L, "北米");
            classificationItems.Add(0x36L, "中南米");
            classificationItems.Add(0x37L, "アフリカ");
            classificationItems.Add(0x38L, "その他");
            // This is the last outer key added. Once it is in, the constructor returns and
            // GetInstance can hand out the finished instance.
            MiddleClassification.Add(0xF, classificationItems);
        }
    }
}
