/*
 * Holds the fixed catalogue of push notification texts, grouped by purpose into PushInfo tables
 * keyed by string. The groups are planned reminders, finished constructions, refilled lives,
 * expiring unlimited lives and the daily bonus. Each PushInfo has a list of unnamed variants, an
 * optional list of named variants whose texts hold placeholders such as {name} and {dog}, and a
 * set of timing parameters. Strings pass through the identity helper _ when they are stored, and
 * only go through Translation._ when a VariantInfo builds a NotificationContent. The static
 * readonly fields fix only the references, so the dictionaries, lists and objects stay mutable and
 * are shared by every reader.
 */
using System;
using System.Collections.Generic;
using Sources.api.entities;

namespace Sources.Managers.PushNotifications
{
    /// <summary>
    /// The field initializers run in textual order, but every table refers only to constants, so no
    /// table depends on another being built first.
    /// </summary>
    static class NotificationsInfoHolder
    {
        /// <summary>
        /// 5 * 60 * 1000 evaluates to 300000: 5 minutes of 60 seconds of 1000 milliseconds each.
        /// </summary>
        public const int WAIT_AFTER_READY_DEFAULT_TIME = 5 * 60 * 1000; // 5 minutes= 5000 ms*60 sec

        /// <summary>
        /// The push ids double as dictionary keys. The day0 and day1 ids are public. The day4,
        /// day10 and day30 ids are private, so outside code can reach them only through the keys of
        /// OnAppLaunchInfo.
        /// </summary>
        public const String PUSH_ID_PLANNED_REMINDER_0 = "day0";
        public const String PUSH_ID_PLANNED_REMINDER_1 = "day1";
        const String PUSH_ID_PLANNED_REMINDER_4 = "day4";
        const String PUSH_ID_PLANNED_REMINDER_10 = "day10";
        const String PUSH_ID_PLANNED_REMINDER_30 = "day30";

        /// <summary>
        /// Returns its argument unchanged, so wrapping a literal translates nothing at load time.
        /// Translation happens later, in VariantInfo.translate or translateAndInsertName.
        /// </summary>
        private static String _(String value)
        {
            return value;
        }

        /// <summary>
        /// The day-0 set lives outside OnAppLaunchInfo. Its variants repeat the day1 entry word for
        /// word but are separate objects, so editing one set leaves the other as it is. Its
        /// interval is 7200000, which is 2 hours when read in milliseconds like
        /// WAIT_AFTER_READY_DEFAULT_TIME. Its pushInterval, repeatTimes and repeatDiff are all
        /// zero.
        /// </summary>
        public static readonly PushInfo day0Pushes = new PushInfo
        {
            unnamedVariants = new List<VariantInfo>
            {
                new VariantInfo
                {
                    // Variant ids are unique only within one list, and v1, v2 and so on recur in
                    // every PushInfo, so it takes the push id plus the variant id to single out
                    // one text. A null title stays null through assembleContent.
                    variantId = "v1",
                    title = _("I need your help at the Farm."),
                    text = _("Come back, Alice🐇🐱")
                },
                new VariantInfo
                {
                    variantId = "v2",
                    title = _("The dog and I are missing you."),
                    text = _("Visit the Farm again!🌳🐾")
                },
                new VariantInfo
                {
                    variantId = "v3",
                    title = null,
                    text = _("Help Alice's grandparents to rebuild the Farm! \ud83d\udc23")
                },
                new VariantInfo
                {
                    variantId = "v4",
                    title = null,
                    text = _("Your beautiful Farm needs its owner.\ud83c\udf3a\ud83d\udc07 Come back!")
                },
                new VariantInfo
                {
                    variantId = "v5",
                    title = null,
                    text = _("Life in the Farm isn't the same without you. Come back!\ud83d\udc11\ud83d\udc23")
                }
            },
            namedVariants = new List<VariantInfo>
            {
                new VariantInfo
                {
                    // Named variants carry the -per suffix and placeholders like {name} and {dog}.
                    // Only the assembleContent overload that takes a names dictionary hands that
                    // dictionary to Translation._, together with each non-null field.
                    variantId = "v1-per",
                    title = _("{name}, have you seen the {dog}?"),
                    text = _("Help to find the dog! 🐶")
                },
                new VariantInfo
                {
                    variantId = "v2-per",
                    title = null,
                    text = _("{name}, the Farm needs your help!\ud83d\udc2e\ud83d\udc23")
                },
                new VariantInfo
                {
                    variantId = "v3-per",
                    title = null,
                    text = _("{name}, the farm is empty without you.\ud83d\udc36\ud83d\udc31 When will you come back?")
                }
            },
            pushInfoParams = new PushInfo.PushInfoParams
            {
                interval = 7200000,
                pushInterval = 0,
                repeatTimes = 0,
                repeatDiff = 0
            }
        };

        /// <summary>
        /// These are the planned reminders, keyed by day id. In each entry the interval equals the
        /// day in its key, counted in milliseconds: 86400000 is 1 day, so day4 uses 4 times that,
        /// 345600000. Every entry shares a repeatDiff of 10800000, which is 3 hours.
        /// </summary>
        public static readonly Dictionary<String, PushInfo> OnAppLaunchInfo = new Dictionary<String, PushInfo>
        {
            {
                PUSH_ID_PLANNED_REMINDER_1, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // The day1 texts match the day0 set exactly.
                            variantId = "v1",
                            title = _("I need your help at the Farm."),
                            text = _("Come back, Alice🐇🐱")
                        },
                        new VariantInfo
                        {
                            variantId = "v2",
                            title = _("The dog and I are missing you."),
                            text = _("Visit the Farm again!🌳🐾")
                        },
                        new VariantInfo
                        {
                            variantId = "v3",
                            title = null,
                            text = _("Help Alice's grandparents to rebuild the Farm! \ud83d\udc23")
                        },
                        new VariantInfo
                        {
                            variantId = "v4",
                            title = null,
                            text = _("Your beautiful Farm needs its owner.\ud83c\udf3a\ud83d\udc07 Come back!")
                        },
                        new VariantInfo
                        {
                            variantId = "v5",
                            title = null,
                            text = _("Life in the Farm isn't the same without you. Come back!\ud83d\udc11\ud83d\udc23")
                        }
                    },
                    namedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // The day1 parameters give a pushInterval of one day (86400000) and a
                            // repeatTimes of 2.
                            variantId = "v1-per",
                            title = _("{name}, have you seen the {dog}?"),
                            text = _("Help to find the dog! 🐶")
                        },
                        new VariantInfo
                        {
                            variantId = "v2-per",
                            title = null,
                            text = _("{name}, the Farm needs your help!\ud83d\udc2e\ud83d\udc23")
                        },
                        new VariantInfo
                        {
                            variantId = "v3-per",
                            title = null,
                            text = _("{name}, the farm is empty without you.\ud83d\udc36\ud83d\udc31 When will you come back?")
                        }
                    },
                    pushInfoParams = new PushInfo.PushInfoParams
                    {
                        interval = 86400000,
                        pushInterval = 86400000,
                        repeatTimes = 2,
                        repeatDiff = 10800000
                    }
                }
            },
            {
                PUSH_ID_PLANNED_REMINDER_4, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // The day4 parameters give an interval of 4 days (345600000), a
                            // pushInterval of 2 days (172800000) and a repeatTimes of 2.
                            variantId = "v1",
                            title = null,
                            text = _("The Farm's animals are waiting for you!\ud83d\udc36\ud83d\udc31\ud83d\udc07")
                        },
                        new VariantInfo
                        {
                            variantId = "v2",
                            title = null,
                            text = _("\ud83c\udf3a\ud83d\udc07Continue your Farm adventure today!")
                        }
                    },
                    namedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // Here both lists happen to hold two variants, but the lists need not
                            // match in length, as the day10 entry shows.
                            variantId = "v1-per",
                            title = null,
                            text = _("Hi, {name}! Alice and the farm animals are waiting for you! \ud83d\udc23")
                        },
                        new VariantInfo
                        {
                            variantId = "v2-per",
                            title = null,
                            text = _("{name}, it's time to continue your Farm adventure! \ud83d\udc36")
                        }
                    },
                    pushInfoParams = new PushInfo.PushInfoParams
                    {
                        interval = 345600000,
                        pushInterval = 172800000,
                        repeatTimes = 2,
                        repeatDiff = 10800000
                    }
                }
            },
            {
                PUSH_ID_PLANNED_REMINDER_10, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // The day10 parameters give an interval of 10 days (864000000), a
                            // pushInterval of 4 days (345600000) and a repeatTimes of 4.
                            variantId = "v1",
                            title = null,
                            text = _("We can build the best Farm together!\ud83c\udf3a\ud83d\udc36 Let's play now! Alice.")
                        },
                        new VariantInfo
                        {
                            variantId = "v2",
                            title = null,
                            text = _("The dog, bird, turkey and cow need your help.\ud83d\udc36\ud83e\udd83\ud83d\udc2e Alice.")
                        }
                    },
                    namedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // The day10 entry has only one named variant against two unnamed ones.
                            variantId = "v1-per",
                            title = null,
                            text = _("Hi, {name}! \ud83d\udc4b We can build the best Farm together! Let's play now!\ud83d\udc2e\ud83d\udc36 Alice.")
                        }
                    },
                    pushInfoParams = new PushInfo.PushInfoParams
                    {
                        interval = 864000000,
                        pushInterval = 345600000,
                        repeatTimes = 4,
                        repeatDiff = 10800000
                    }
                }
            },
            {
                PUSH_ID_PLANNED_REMINDER_30, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // The day30 interval of 2592000000 is 30 days and exceeds int.MaxValue
                            // (2147483647), so the interval field must stay a long. The entry
                            // repeats 16 times with a pushInterval of 4 days.
                            variantId = "v1",
                            title = null,
                            text = _("The animals are sad and hungry.\ud83d\udc11\ud83d\udc08 Come back!")
                        },
                        new VariantInfo
                        {
                            variantId = "v2",
                            title = null,
                            text = _("We can build the best Farm together!\ud83d\udc2e\ud83d\udc37 Let's play now \ud83d\ude42! Alice.")
                        }
                    },
                    namedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // The text starts with the {name} placeholder and has no title, so the
                            // whole message depends on the names dictionary passed in.
                            variantId = "v1-per",
                            title = null,
                            text = _("{name}! The animals are sad and hungry. The Farm \ud83d\udc34\ud83d\udc31\ud83d\udc36 needs your attention. Alice.")
                        },
                        new VariantInfo
                        {
                            variantId = "v2-per",
                            title = null,
                            text = _("{name}, we can build the best Farm together!\ud83d\udc2e\ud83d\udc25 Let's play now! Alice.")
                        }
                    },
                    pushInfoParams = new PushInfo.PushInfoParams
                    {
                        interval = 2592000000,
                        pushInterval = 345600000,
                        repeatTimes = 16,
                        repeatDiff = 10800000
                    }
                }
            }
        };

        /// <summary>
        /// These ids cover four specific constructions plus buildingX, which has a generic text.
        /// </summary>
        public const String PUSH_ID_CONSTRUCTION_1 = "building1";
        public const String PUSH_ID_CONSTRUCTION_2 = "building2";
        public const String PUSH_ID_CONSTRUCTION_3 = "building3";
        public const String PUSH_ID_CONSTRUCTION_4 = "building4";
        public const String PUSH_ID_CONSTRUCTION_X = "buildingX";

        /// <summary>
        /// Each construction entry sets only unnamedVariants. namedVariants stays null, and
        /// pushInfoParams keeps the all-zero object from the PushInfo field initializer, so readers
        /// must cope with a null named list here.
        /// </summary>
        public static readonly Dictionary<String, PushInfo> ConstructionInfo = new Dictionary<String, PushInfo>
        {
            {
                PUSH_ID_CONSTRUCTION_1, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // Each construction entry has exactly one variant, so picking a
                            // variant always yields this text.
                            variantId = "v1",
                            title = null,
                            text = _("The car is repaired!\ud83c\udf89 Let's check it.")
                        }
                    }
                }
            },
            {
                PUSH_ID_CONSTRUCTION_2, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            variantId = "v1",
                            title = null,
                            text = _("Now you can deliver orders!\ud83c\udf53\ud83c\udf4f\ud83c\udf47 Check it!")
                        }
                    }
                }
            },
            {
                PUSH_ID_CONSTRUCTION_3, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            variantId = "v1",
                            title = null,
                            text = _("The garage is almost ready! Have you saw it yet?")
                        }
                    }
                }
            },
            {
                PUSH_ID_CONSTRUCTION_4, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            variantId = "v1",
                            title = null,
                            text = _("Have you seen our new tree-house?\ud83c\udfe1 The construction is done!")
                        }
                    }
                }
            },
            {
                PUSH_ID_CONSTRUCTION_X, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            variantId = "v1",
                            title = null,
                            text = _("The construction is done.✨ Visit your Farm.")
                        }
                    }
                }
            }
        };

        /// <summary>
        /// This single id keys the refilled-lives table.
        /// </summary>
        public const String PUSH_ID_FULL_LIVES = "lives";

        /// <summary>
        /// This entry has both lists but sets no pushInfoParams, so all of its timing fields read
        /// as zero.
        /// </summary>
        public static readonly Dictionary<String, PushInfo> FullLivesInfo = new Dictionary<String, PushInfo>
        {
            {
                PUSH_ID_FULL_LIVES, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            variantId = "v1",
                            title = null,
                            text = _("💖 Your lives have been restored. It's time to play📱")
                        },
                        new VariantInfo
                        {
                            variantId = "v2",
                            title = null,
                            text = _("💞All lives refilled! Let's play!")
                        },
                        new VariantInfo
                        {
                            variantId = "v3",
                            title = null,
                            text = _("Your lives are refilled. ❤️ Your Farm 🐇 is waiting for you! Alice.")
                        }
                    },
                    namedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // Title and text go through translateAndInsertName separately. Here
                            // only the title holds {name}, and the text is a plain translation of
                            // the same string as unnamed v1.
                            variantId = "v1-per",
                            title = _("{name}!"),
                            text = _("💖 Your lives have been restored. It's time to play📱")
                        },
                        new VariantInfo
                        {
                            variantId = "v2-per",
                            title = null,
                            text = _("{name}! 💞All lives refilled! Let's play!")
                        },
                        new VariantInfo
                        {
                            variantId = "v3-per",
                            title = _("{name}, your lives are refilled."),
                            text = _("❤️ Your Farm 🐶🐈🐮 is waiting for you! Alice.")
                        }
                    }
                }
            }
        };

        public const String PUSH_ID_UNLIMITED_LIVES = "unlimLives";
        /// <summary>
        /// Both values are 3600000, which is 1 hour in milliseconds and matches the v1 text about
        /// lives expiring in an hour.
        /// </summary>
        public const long UNLIM_LIVES_REMAIN_CANCEL = 3600000;
        public const long UNLIM_LIVES_REMAIN_PUSH = 3600000;

        /// <summary>
        /// Only unnamed variants are present and no parameters are set, so namedVariants is null
        /// and the timing fields are zero.
        /// </summary>
        public static readonly Dictionary<String, PushInfo> UnlimitedLivesInfo = new Dictionary<String, PushInfo>
        {
            {
                PUSH_ID_UNLIMITED_LIVES, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            variantId = "v1",
                            title = null,
                            text = _("Your unlimited lives are going to expire in an hour.⏳ Go play!")
                        },
                        new VariantInfo
                        {
                            variantId = "v2",
                            title = null,
                            text = _("You still have unlimited lives.⏰ Use them to win more levels.🎉")
                        },
                        new VariantInfo
                        {
                            variantId = "v3",
                            title = null,
                            text = _("Use your unlimited lives to rebuild the Farm.🐥🐮")
                        }
                    }
                }
            }
        };

        public const String PUSH_ID_DAILY_BONUS = "dailyBonus";
        /// <summary>
        /// 90000000 milliseconds is 25 hours: 90000000 divided by 3600000 per hour.
        /// </summary>
        public const long DAILY_BONUS_USAGE_INTERVAL = 90000000;

        /// <summary>
        /// Only interval is set, from DAILY_BONUS_USAGE_INTERVAL. pushInterval, repeatTimes,
        /// repeatDiff and taskId keep their default of zero.
        /// </summary>
        public static readonly Dictionary<String, PushInfo> DailyBonusInfo = new Dictionary<String, PushInfo>
        {
            {
                PUSH_ID_DAILY_BONUS, new PushInfo
                {
                    unnamedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            variantId = "v1",
                            title = null,
                            text = _("🎁 Start your day with a bonus. Your daily reward is waiting for you!")
                        },
                        new VariantInfo
                        {
                            variantId = "v2",
                            title = null,
                            text = _("Come back to get free rewards!🎉 Alice.")
                        },
                        new VariantInfo
                        {
                            variantId = "v3",
                            title = null,
                            text = _("The Farm misses you. I have prepared a gift for you 🎁. Alice!")
                        },
                        new VariantInfo
                        {
                            variantId = "v4",
                            title = null,
                            text = _("Stuck on a level? Don't forget to collect daily bonus to win the level.🎁")
                        }
                    },
                    namedVariants = new List<VariantInfo>
                    {
                        new VariantInfo
                        {
                            // Named and unnamed variants pair up by number, and the named forms
                            // move part of the wording into a {name} title.
                            variantId = "v1-per",
                            title = _("{name}, start your day with a bonus!"),
                            text = _("🎁 Your daily reward is waiting for you!")
                        },
                        new VariantInfo
                        {
                            variantId = "v2-per",
                            title = null,
                            text = _("{name}! Come back to get free rewards!🎉 Alice.")
                        },
                        new VariantInfo
                        {
                            variantId = "v3-per",
                            title = _("{name}, the Farm 🐾 misses you."),
                            text = _("I have prepared a gift for you 🎁. Alice!")
                        },
                        new VariantInfo
                        {
                            variantId = "v4-per",
                            title = null,
                            text = _("{name}, stuck on a level? Don't forget to collect daily bonus to win the level.🎁")
                        }
                    },
                    pushInfoParams = new PushInfo.PushInfoParams
                    {
                        interval = DAILY_BONUS_USAGE_INTERVAL
                    }
                }
            }
        };
    }

    /// <summary>
    /// Both variant lists default to null, while pushInfoParams starts as a fresh all-zero object
    /// for each PushInfo, so it is non-null unless a caller replaces it with null.
    /// </summary>
    public class PushInfo
    {
        /// <summary>
        /// Every field defaults to 0. No table in this file sets taskId, so it is always 0 as
        /// loaded here.
        /// </summary>
        public class PushInfoParams
        {
            public long interval;
            public long pushInterval;
            public int repeatTimes;
            public long repeatDiff;
            public int taskId;
        }

        public List<VariantInfo> unnamedVariants;
        public List<VariantInfo> namedVariants;
        public PushInfoParams pushInfoParams = new PushInfoParams();
    }

    /// <summary>
    /// A single text choice. variantId is never translated; title and text are translated only when
    /// content is assembled.
    /// </summary>
    public class VariantInfo
    {
        public String variantId;
        public String title;
        public String text;

        /// <summary>
        /// Builds content without a names dictionary. Null title or text fields come through as
        /// null.
        /// </summary>
        public NotificationContent assembleContent()
        {
            return new NotificationContent(variantId, translate(title), translate(text));
        }

        /// <summary>
        /// The null guard keeps Translation._ from ever receiving a null title, such as the null
        /// titles on most variants.
        /// </summary>
        private static string translate(string value)
        {
            if (value == null) return null;
            return Translation._(value);
        }

        /// <summary>
        /// The same as assembleContent, except that names goes with each non-null field into
        /// Translation._.
        /// </summary>
        public NotificationContent assembleContent(Dictionary<String, String> names)
        {
            return new NotificationContent(variantId, translateAndInsertName(title, names), translateAndInsertName(text, names));
        }

        /// <summary>
        /// Returns null for a null value, so the names dictionary is consulted only for fields that
        /// exist.
        /// </summary>
        private static string translateAndInsertName(string value, Dictionary<String, String> names)
        {
            if (value == null) return null;
            return Translation._(value, names);
        }
    }
}
