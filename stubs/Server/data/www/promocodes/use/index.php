<!DOCTYPE html>
<html><head><meta charset="utf-8"><title>Promo codes</title></head>
<body><p>Enter your promo code in the game's settings screen.</p></body></html>
