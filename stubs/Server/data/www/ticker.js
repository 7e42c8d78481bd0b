[
	{
		"txtLengthDays": 30,
		"startDate": "{{date-1}}",
		"txtJA": "ランキングイベント開催中！",
		"txtEN": "The ranking event is on!"
	},
	{
		"txtLengthDays": 30,
		"startDate": "{{date-1}}",
		"txtJA": "ショップに新しい服が入荷しました。",
		"txtEN": "New clothes in the shop."
	},
	{
		"txtLengthDays": 30,
		"startDate": "{{date-1}}",
		"txtJA": "毎日ログインしてボーナスをもらおう。",
		"txtEN": "Log in every day for a bonus."
	},
	{
		"txtLengthDays": 3,
		"startDate": "{{date-40}}",
		"txtJA": "終了したお知らせ",
		"txtEN": "An old notice that has ended."
	}
]
