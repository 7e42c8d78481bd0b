[
	{
		"txtLengthDays": 30,
		"startDate": "{{date-1}}",
		"txtJA": "ハンターに気をつけて！",
		"txtEN": "Watch out for the hunters!"
	},
	{
		"txtLengthDays": 30,
		"startDate": "{{date-1}}",
		"txtJA": "隠れ場所を探そう。",
		"txtEN": "Find a place to hide."
	},
	{
		"txtLengthDays": 30,
		"startDate": "{{date-1}}",
		"txtJA": "ミッションを忘れずに。",
		"txtEN": "Don't forget the mission."
	}
]
